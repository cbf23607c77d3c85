/*
 * Shows one character card and tracks whether the player owns it. SetCardData fills the name,
 * level and count; its two-argument form marks an unowned card, drawn gray with the count hidden.
 * SetCardUI loads the sprites and texts, and SetHave later restores the owned look. Clicks go to
 * CharacterSelectManager.TouchedCard, dragging stays off until SetDragHandler enables it, and the
 * CanvasGroup setters control visibility and raycast blocking.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CharacterCard : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private Image cardImage;                // 카드 이미지
    [SerializeField]
    private Image cardInfoBackground;       // 전체 배경
    [SerializeField]
    private Image skillIcon;                // 스킬 아이콘
    [SerializeField]
    private Text cardName;                  // 카드 이름
    [SerializeField]
    private Text cardCountText;             // 카드 개수 텍스트
    [SerializeField]
    private Text cardLevel;                 // 카드 레벨
    [SerializeField]
    private CardDragHandler dragHandler;    // 드래그 이벤트
    [SerializeField]
    private Material grayMaterial;          // 그레이 이미지
    [SerializeField]
    private Animator cardAnim;

    private bool isGray;    // 회색 이미지인가
    private bool isHave;    // 보유중인가
    private CanvasGroup canvasGroup;
    private LayoutElement layoutElement;

    public string CharacterName { get { return characterName; } set { characterName = value; } }  // 이 카드의 캐릭터 이름
    public int CardCount { get { return cardCount; } set { cardCount = value; } }    // 이 카드의 개수
    public int Level { get { return characterLevel; } }  // 이 카드의 레벨
    public bool IsHave { get { return isHave; } }

    private string characterName;
    private int cardCount;
    private int characterLevel;

    /// <summary>
    /// Both components are looked up on this object; the CanvasGroup setters and SetIgnoreLayout
    /// depend on them being present.
    /// </summary>
    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        layoutElement = GetComponent<LayoutElement>();
    }

    private void Start()
    {
        // Cards start undraggable until SetDragHandler(true) is called.
        dragHandler.enabled = false;
    }

    public void SetCardData(string name, int level, int count)
    {
        characterName = name;
        cardCount = count;
        characterLevel = level;
        isGray = false;
        isHave = true;
        SetCardUI();
    }

    /// <summary>
    /// Unowned card: the count is zero and isGray makes SetGray apply the gray material.
    /// </summary>
    public void SetCardData(string name, int level)
    {
        characterName = name;
        cardCount = 0;
        characterLevel = level;
        isGray = true;
        isHave = false;
        SetCardUI();
    }

    public void SetCardUI()
    {
        StringBuilder sb = new StringBuilder("CharacterCard/").Append(characterName);
        // With an empty sprite dictionary the sprite is loaded from Resources at
        // CharacterCard/<name>; otherwise characterName must be a key in that dictionary.
        if (CharacterInfoData.characterCardSpriteDictionary.Count == 0)
        {
            cardImage.sprite = Resources.Load<Sprite>(sb.ToString());
        }
        else
        {
            cardImage.sprite = CharacterInfoData.characterCardSpriteDictionary[characterName];
        }
        SetCardCount();
        // The shown name comes from the script dictionary, so characterName must be a key there as
        // well.
        cardName.text = CharacterScriptData.characterScriptDictionary[characterName].name;
        sb = new StringBuilder("Lv").Append(characterLevel.ToString());
        cardLevel.text = sb.ToString();
        sb = new StringBuilder("Skill/Image/").Append(CharacterInfoData.returnCharacterSkillName(characterName));
        skillIcon.sprite = Resources.Load<Sprite>(sb.ToString());
        SetGray();
    }

    public void SetCardCount()
    {
        cardCountText.text = GetCountText(cardCount);
        cardCountText.color = cardCount > 0 ? Color.white : Color.red;

    }

    /// <summary>
    /// Only applies the gray look; undoing it is SetHave's job.
    /// </summary>
    private void SetGray()
    {
        if(isGray)
        {
            cardImage.material = grayMaterial;
            cardInfoBackground.material = grayMaterial;
            skillIcon.material = grayMaterial;
            cardCountText.enabled = false;
            isHave = false;
        }
    }

    /// <summary>
    /// Restores the owned look by clearing the materials and showing the count again, colored by
    /// SetCardCount: white above zero, red at zero.
    /// </summary>
    public void SetHave()
    {
        cardImage.material = null;
        cardInfoBackground.material = null;
        skillIcon.material = null;
        cardCountText.enabled = true;
        SetCardCount();
        isHave = true;
    }

    /// <summary>
    /// Example: a count of 3 gives "x3".
    /// </summary>
    private string GetCountText(int count)
    {
        StringBuilder sb = new StringBuilder("x").Append(count);

        return sb.ToString();
    }

    public void SetDragHandler(bool flag)
    {
        dragHandler.enabled = flag;
    }

    public void SetRaycast(bool flag)
    {
        canvasGroup.blocksRaycasts = flag;
    }

    public void TouchCard()
    {
        CharacterSelectManager.Instance.TouchedCard(this);
    }

    /// <summary>
    /// CrossFade with zero duration switches the animator at once, to the Card state when true or
    /// to Idle when false.
    /// </summary>
    public void CardAnim(bool flag)
    {
        if (flag)
        {
            cardAnim.CrossFade("Card", 0f);
        }
        else
        {
            cardAnim.CrossFade("Idle", 0f);
        }
    }

    /// <summary>
    /// Hiding sets alpha to 0 and stops raycasts so the hidden card cannot be clicked or hit;
    /// showing reverses both.
    /// </summary>
    public void SetActiveCard(bool flag)
    {
        if (flag)
        {
            canvasGroup.alpha = 1f;
            canvasGroup.blocksRaycasts = true;
        }
        else
        {
            canvasGroup.alpha = 0f;
            canvasGroup.blocksRaycasts = false;
        }
    }

    public void SetIgnoreLayout(bool flag)
    {
        layoutElement.ignoreLayout = flag;
    }

    public void SetBlockRay(bool flag)
    {
        canvasGroup.blocksRaycasts = flag;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        TouchCard();
    }
}
