/*
 * Copies popup references assigned in the inspector into static fields during Awake. Other code
 * can then reach each popup as PopupManager.x without a scene lookup. The statics hold values only
 * after this Awake has run, and any later PopupManager's Awake overwrites them.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupManager : MonoBehaviour
{
    [SerializeField]
    private PopupMenu popupMenuObj;
    [SerializeField]
    private CardBuyPopup cardBuyObj;
    [SerializeField]
    private CoinBuyPopup coinBuyObj;
    [SerializeField]
    private GameObject diceObj;
    [SerializeField]
    private CharacterInfoPopup cardInfoObj;
    [SerializeField]
    private GameObject reviewObj;
    [SerializeField]
    private RewardPopup rewardObj;
    [SerializeField]
    private MessagePopup messageObj;

    public static PopupMenu popupMenu;
    public static CardBuyPopup cardBuyPopup;
    public static CoinBuyPopup coinBuyPopup;
    public static GameObject dicePopup;
    public static CharacterInfoPopup cardInfoPopup;
    public static GameObject reviewPopup;
    public static RewardPopup rewardPopup;
    public static MessagePopup messagePopup;

    /// <summary>
    /// Using Awake rather than Start fills the statics before other objects' Start methods run.
    /// </summary>
    private void Awake()
    {
        popupMenu = popupMenuObj;
        cardBuyPopup = cardBuyObj;
        coinBuyPopup = coinBuyObj;
        dicePopup = diceObj;
        cardInfoPopup = cardInfoObj;
        reviewPopup = reviewObj;
        rewardPopup = rewardObj;
        messagePopup = messageObj;
    }
}
