/*
 * Redeems a coupon code with the web server. SendCoupon trims the typed code, encrypts the
 * command, user id and code, and posts them through WebManager; CouponResult then reads the JSON
 * reply. On success it hides the popup, stores the server's gem or coin total or builds a card
 * reward, and refreshes the lobby texts. On failure it shows a message and keeps the popup open.
 * The OK button stays off between sending and the reply.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Coupon entry popup: sends the typed code to the server and shows what it gave. Sits on an
/// active object and shows or hides couponPopupObj.
/// </summary>
public class CouponPopup : MonoBehaviour
{
    public static CouponPopup Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(CouponPopup)) as CouponPopup;
            }

            return instance;
        }
    }
    static CouponPopup instance = null;

    [SerializeField]
    private GameObject couponPopupObj;
    [SerializeField]
    private InputField couponInput;
    [SerializeField]
    private Button okButton;
    [SerializeField]
    private Button closeButton;

    private void Awake()
    {
        instance = this;

        okButton.onClick.AddListener(SendCoupon);
        closeButton.onClick.AddListener(() =>
        {
            SoundManager.Instance.ButtonTouchSound();
            couponPopupObj.SetActive(false);
        });
    }

    public void CouponPopupEnable()
    {
        // Clears the previous code and turns OK back on each time the popup opens.
        couponInput.text = string.Empty;
        okButton.interactable = true;
        couponPopupObj.SetActive(true);
    }

    private void SendCoupon()
    {
        // An empty or whitespace-only code is ignored, with no sound and no request.
        string code = couponInput.text.Trim();
        if (code.Length == 0)
            return;

        SoundManager.Instance.ButtonTouchSound();
        // Stays off until the reply, so one code is not sent twice.
        okButton.interactable = false;

        WWWForm form = new WWWForm();
        form.AddField("cmd", AES.AESEncrypt256("req_use_coupon"));
        form.AddField("user_id", AES.AESEncrypt256(UserData.userInfo.UserID));
        form.AddField("coupon_code", AES.AESEncrypt256(code));

        // CouponResult gets the reply text and treats null as no server answer.
        StartCoroutine(WebManager.Instance.RequestWebServer("/event/coupon", form, CouponResult));
    }

    private void CouponResult(string wwwStr)
    {
        okButton.interactable = true;
        // OK is already back on here, so the same code can be sent again.
        if (wwwStr == null)
        {
            ShowMessage("server_not_response_title");
            return;
        }

        SerializeCouponResult result = JsonUtility.FromJson<SerializeCouponResult>(wwwStr);

        // 3 is an unknown or already used code; the popup stays open for another try.
        if (result.resultCode != 1)
        {
            // Code 2 shows the no-response text; any other code but 1, including 3, shows the
            // request error.
            ShowMessage(result.resultCode == 2 ? "server_not_response_title" : "user_request_error");
            return;
        }

        couponPopupObj.SetActive(false);

        // resultData is a second JSON string whose shape depends on itemType; an unknown itemType
        // still hides the popup and refreshes the lobby, with no reward shown.
        switch (result.itemType)
        {
            case "gem":
                SerializeGemCoupon gem = JsonUtility.FromJson<SerializeGemCoupon>(result.resultData);
                // The server's total replaces the local count instead of adding the gained amount.
                UserData.userInfo.GemCount = gem.currentGemCount;
                ShowItemReward("Shop/ic_gem", gem.getGemCount);
                break;
            case "coin":
                SerializeCoinCoupon coin = JsonUtility.FromJson<SerializeCoinCoupon>(result.resultData);
                UserData.userInfo.CoinCount = coin.currentCoinCount;
                ShowItemReward("Shop/ic_coin", coin.getCoinCount);
                break;
            case "card":
                ShowCardReward(JsonUtility.FromJson<SerializeCardCoupon>(result.resultData));
                break;
        }

        LobbyUI_Manager.Instance.RenewalText();
    }

    private void ShowMessage(string key)
    {
        PopupMenu popupMenu = PopupManager.popupMenu;
        popupMenu.SetOneButton(Local_UGUI_Text.language_ui_text[key], Local_UGUI_Text.language_ui_text["popup_ok"], null);
        popupMenu.PopupObject.SetActive(true);
    }

    private void ShowItemReward(string spritePath, int getCount)
    {
        GameObject dicePopup = PopupManager.dicePopup;
        dicePopup.GetComponent<DiceGetPopup>().SetPopup(Resources.Load<Sprite>(spritePath), getCount.ToString());
        dicePopup.SetActive(true);
    }

    /// <summary>
    /// Hands the cards to the reward popup in its "enterCard" form; it shows them and passes each
    /// new total to the deck editor.
    /// </summary>
    private void ShowCardReward(SerializeCardCoupon cardCoupon)
    {
        RewardCards rewardCards = new RewardCards();
        rewardCards.cardList = new List<RewardCardData>();

        for (int i = 0; i < cardCoupon.resultCardList.Count; i++)
        {
            SerializeOpenResultCard opened = cardCoupon.resultCardList[i];
            // Looks up the server's new total for the same card name.
            SerializeUserCardData current = cardCoupon.currentCardCountList.Find((SerializeUserCardData card) => { return card.card_name.Equals(opened.cardName); });

            RewardCardData data = new RewardCardData();
            data.cardName = opened.cardName;
            data.getCardCount = opened.cardCount;
            // When the server lists no total, the gained count is used, so 3 new copies of an
            // unlisted card show a current count of 3.
            data.currentCardCount = current == null ? opened.cardCount : current.card_count;
            rewardCards.cardList.Add(data);
        }

        RewardData reward = new RewardData();
        reward.itemType = "enterCard";
        // The card list is nested as a JSON string inside resultData, and the whole RewardData is
        // serialised again for the popup.
        reward.resultData = JsonUtility.ToJson(rewardCards);

        PopupManager.rewardPopup.SetRewardPopup(JsonUtility.ToJson(reward));
    }
}
