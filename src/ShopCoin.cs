/*
 * A shop entry for a coin pack. SetUI stores the ShopItem, picks a coin sprite from the pack
 * amount, fills in the texts and wires the buy button to a CoinBuyPopup. BuyItem posts an
 * encrypted purchase request to /shop/buyItem with the popup's BuyResult as the callback.
 * buyResult parses a CoinBuyResult JSON to update the balances or show an error popup.
 * CoinBuyResult's public fields match the reply's JSON keys by name, which is how JsonUtility
 * fills them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

//결과 코드
//1 : 구매 성공
//2 : 오류
//3 : 클라이언트 요청 에러
//4 : 보석부족

public class CoinBuyResult
{
    public int resultCode;
    public int currentCoinCount;
    public int currentGemCount;
    
}


public class ShopCoin : MonoBehaviour {

    [SerializeField]
    private Image itemImage;

    [SerializeField]
    private Text itemNameText;

    [SerializeField]
    private Text itemPriceText;

    [SerializeField]
    private Text itemAmountText;

    [SerializeField]
    private Button buyButton;

    private ShopItem item;

    private PopupMenu popupMenu;
    private CoinBuyPopup buyPopup;

    private int requestCount = 0;

    public void SetUI(ShopItem item, CoinBuyPopup buyPopup)
    {
        this.item = item;
        // The popup menu is captured here; buyResult uses it for the error messages.
        this.popupMenu = PopupManager.popupMenu;
        this.buyPopup = buyPopup;

        itemImage.sprite = GetCoinImage(item.amount);
        itemNameText.text = item.itemName;
        itemAmountText.text = item.amount.ToString();
        itemPriceText.text = item.price.ToString();

        buyButton.onClick.AddListener(BuyPopupAction);
    }

    private Sprite GetCoinImage(int itemCount)
    {
        string location;
        // Thresholds run high to low: 5000 and up gives coin6, 3000–4999 gives coin4, 1000–2999
        // gives coin3, and anything lower gives coin1. For example, 2500 gives coin3.
        if (itemCount >= 5000)
        {
            location = "coin6";
        }
        else if (itemCount >= 3000)
        {
            location = "coin4";
        }
        else if (itemCount >= 1000)
        {
            location = "coin3";
        }
        else
        {
            location = "coin1";
        }

        StringBuilder _location = new StringBuilder("Shop/").Append(location);


        return Resources.Load<Sprite>(_location.ToString());
    }

    private void BuyPopupAction()
    {
        SoundManager.Instance.ButtonTouchSound();

        //구매 팝업 
        buyPopup.SetPopup(item);
        // SetPopup fills the popup with this item before it is shown.
        buyPopup.gameObject.SetActive(true);
    }
    
    private void BuyItem()
    {
        // Counts 0 to 4 each send a request and increment; the call that finds 5 sends nothing and
        // resets to 0, so the next call sends again.
        if (requestCount < 5)
        {
            string query = "/shop/buyItem";

            WWWForm form = new WWWForm();
            form.AddField("cmd", AES.AESEncrypt256("req_buy_item_normal"));
            form.AddField("user_id", AES.AESEncrypt256(UserData.userInfo.UserID));
            form.AddField("item_id", AES.AESEncrypt256(item.itemId));
            form.AddField("item_type", AES.AESEncrypt256(item.itemType));

            // The reply goes to buyPopup.BuyResult rather than to this class's buyResult.
            StartCoroutine(WebManager.Instance.RequestWebServer(query, form, buyPopup.BuyResult));
            requestCount++;
        }
        else
        {
            requestCount = 0;
        }
    }

    private void buyResult(string wwwStr)
    {
        // Fields missing from the JSON stay 0, and a resultCode outside 1–4 matches no branch, so
        // nothing is shown.
        CoinBuyResult result = JsonUtility.FromJson<CoinBuyResult>(wwwStr);

        if(result.resultCode == 1)
        {
            UserData.userInfo.CoinCount = result.currentCoinCount;
            UserData.userInfo.GemCount = result.currentGemCount;
            // Balances are stored before the lobby text is refreshed, so the refresh shows the new
            // counts.
            LobbyUI_Manager.Instance.RenewalText();
        } else if (result.resultCode == 2)
        {
            string title = Local_UGUI_Text.language_ui_text["server_not_response_title"];
            string okButton = Local_UGUI_Text.language_ui_text["popup_ok"];
            popupMenu.SetOneButton(title, okButton, null);
        } else if (result.resultCode == 3)
        {
            string title = Local_UGUI_Text.language_ui_text["user_request_error"];
            string okButton = Local_UGUI_Text.language_ui_text["popup_ok"];
            popupMenu.SetOneButton(title, okButton, null);
        } else if (result.resultCode == 4)
        {
            string title = Local_UGUI_Text.language_ui_text["gem_need"];
            string okButton = Local_UGUI_Text.language_ui_text["popup_ok"];
            popupMenu.SetOneButton(title, okButton, null);
        }

    }
}
