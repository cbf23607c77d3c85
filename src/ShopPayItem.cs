/*
 * A gem-pack shop entry that can be set up in two ways. From a MyCardItem, a confirm popup leads
 * to ShopSystem.BuyItem. From a Unity IAP Product, the button goes straight to
 * In_App_Purchas.buyItem and shows the store's localized title and price. Both paths choose the
 * sprite from the gem count parsed as an integer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using UnityEngine.Purchasing;

public class ShopPayItem : MonoBehaviour {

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

    private MyCardItem item;

    private PopupMenu popupMenu;

    private ShopSystem shop;

    public void SetUI(MyCardItem item, ShopSystem shop)
    {
        this.item = item;
        this.shop = shop;
        this.popupMenu = PopupManager.popupMenu;

        itemImage.sprite = GetItemImage(item.gemCount);
        itemNameText.text = GetItemName(item.gemCount);
        itemAmountText.text = item.gemCount;

        // The price is the amount with a "元" suffix; for example, an amount of "150" shows "150元".
        StringBuilder _price = new StringBuilder(item.amount.ToString()).Append("元");

        itemPriceText.text = _price.ToString();

        buyButton.onClick.AddListener(() =>
        {
            BuyPopup();
        });
    }


    //인앱으로 셋, 현지 나라에 맞게 read
    public void SetUI(Product item)
    {
        // GetGem maps the product id to a gem count string, which GetItemImage parses, so it must
        // be numeric.
        itemImage.sprite = GetItemImage(In_App_Purchas.GetGem(item.definition.id));
        itemNameText.text = item.metadata.localizedTitle;
        itemAmountText.text = In_App_Purchas.GetGem(item.definition.id);

        itemPriceText.text = item.metadata.localizedPriceString;

        buyButton.onClick.AddListener(() =>
        {
            In_App_Purchas.Instance.buyItem(item.definition.id);
        });
    }

    private void BuyPopup()
    {
        SoundManager.Instance.ButtonTouchSound();

        string itemName = GetItemName(item.gemCount);
        string text = Local_UGUI_Text.language_ui_text["pay_start_check"];
        string yesText = Local_UGUI_Text.language_ui_text["yes"];
        string noText = Local_UGUI_Text.language_ui_text["no"];

        StringBuilder messageBuilder = new StringBuilder(itemName).Append("\n").Append(text);

        popupMenu.PopupObject.SetActive(true);
        // Yes calls BuyItem, and no passes null, so it just closes.
        popupMenu.SetTwoButton(messageBuilder.ToString(), yesText, BuyItem, noText, null);
    }
    
    private void BuyItem()
    {
        shop.BuyItem(item);
    }

    //Sprite location 얻기
    private Sprite GetItemImage(string gemCount)
    {
        // int.Parse throws a FormatException if gemCount is not a whole number.
        int resultCount = int.Parse(gemCount);

        StringBuilder location = new StringBuilder("Shop/");
        // Only exact values match: 300 gives gem6, 140 gives gem4, and anything else, including 40
        // or 150, gives gem1.
        switch(resultCount)
        {
            case 300:
                location.Append("gem6");
                break;
            case 140:
                location.Append("gem4");
                break;
            case 40:
                location.Append("gem1");
                break;
            default:
                location.Append("gem1");
                break;
        }
        

        return Resources.Load<Sprite>(location.ToString());
    }

    private string GetItemName(string gemCount)
    {
        int resultCount = int.Parse(gemCount);

        string result;

        // Unlike the exact match for the image, the name uses thresholds: 150 gives gem_purchase_2
        // but the gem1 sprite.
        if (resultCount >= 300)
        {
            result = Local_UGUI_Text.language_ui_text["gem_purchase_3"];
        }
        else if (resultCount >= 140)
        {
            result = Local_UGUI_Text.language_ui_text["gem_purchase_2"];
        }
        else if (resultCount >= 40)
        {
            result = Local_UGUI_Text.language_ui_text["gem_purchase_1"];
        }
        else
        {
            result = Local_UGUI_Text.language_ui_text["gem_purchase_1"];
        }

        // The name ends with the stored MyCardItem's gem count in parentheses; for example, 140
        // gives the gem_purchase_2 text followed by " (140)".
        StringBuilder location = new StringBuilder(result).Append(" (").Append(item.gemCount).Append(")");
        
        return location.ToString();
    }

}
