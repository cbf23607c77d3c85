using System.Collections;
using LitJson;
using MyCardSDK;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Shop screen: builds the time-sale card rows, the coin pack rows and the gem pack rows (MyCard
/// items, then the store's products once the store is ready), and pays for a MyCard gem pack.
/// </summary>
public class ShopSystem : MonoBehaviour
{
    [SerializeField]
    private ShopCard shopCardTemplate;
    [SerializeField]
    private Transform shopCardContent;
    [SerializeField]
    private ShopCoin shopCoinTemplate;
    [SerializeField]
    private Transform shopCoinContent;
    [SerializeField]
    private ShopPayItem payItemTemplate;
    [SerializeField]
    private Transform payItemContent;

    private MyCardItem payItem;     // 결제 중인 MyCard 상품
    private string authCode;

    private void Start()
    {
        for (int i = 0; i < ShopData.timeSaleDataList.Count; i++)
        {
            TimeSale timeSale = ShopData.timeSaleDataList[i];
            for (int j = 0; j < timeSale.timesaleItemList.Count; j++)
            {
                CreateRow(shopCardTemplate, shopCardContent).UISet(timeSale.timesaleItemList[j], PopupManager.cardBuyPopup, timeSale.date);
            }
        }

        for (int i = 0; i < ShopData.shopItemDataList.Count; i++)
        {
            CreateRow(shopCoinTemplate, shopCoinContent).SetUI(ShopData.shopItemDataList[i], PopupManager.coinBuyPopup);
        }

        for (int i = 0; i < ShopData.myCardItemList.Count; i++)
        {
            CreateRow(payItemTemplate, payItemContent).SetUI(ShopData.myCardItemList[i], this);
        }

        StartCoroutine(SetStoreProducts());
    }

    private IEnumerator SetStoreProducts()
    {
        // The store initialises asynchronously.
        while (In_App_Purchas.Instance == null || In_App_Purchas.Instance.Products == null)
        {
            yield return null;
        }

        Product[] products = In_App_Purchas.Instance.Products;
        for (int i = 0; i < products.Length; i++)
        {
            if (products[i].availableToPurchase)
            {
                CreateRow(payItemTemplate, payItemContent).SetUI(products[i]);
            }
        }
    }

    private T CreateRow<T>(T template, Transform content) where T : Component
    {
        GameObject obj = Instantiate(template.gameObject);
        obj.transform.SetParent(content);
        obj.transform.localScale = Vector3.one;
        obj.SetActive(true);

        return obj.GetComponent<T>();
    }

    /// <summary>
    /// MyCard payment: the server hands out an auth code for the pack, the MyCard SDK takes the
    /// payment, and only a paid result ("3") is sent to the server to grant the gems.
    /// </summary>
    public void BuyItem(MyCardItem item)
    {
        payItem = item;

        WWWForm form = new WWWForm();
        form.AddField("cmd", AES.AESEncrypt256("req_mycard_authcode"));
        form.AddField("user_id", AES.AESEncrypt256(UserData.userInfo.UserID));
        form.AddField("amount", AES.AESEncrypt256(item.amount));
        form.AddField("currency", AES.AESEncrypt256(item.currency));

        StartCoroutine(WebManager.Instance.RequestWebServer("/shop/mycardAuth", form, AuthCodeResult));
    }

    private void AuthCodeResult(string wwwStr)
    {
        if (wwwStr == null)
        {
            In_App_Purchas.ShowMessage("server_not_response_title");
            return;
        }

        GetAuthCodeResult result = JsonMapper.ToObject<GetAuthCodeResult>(wwwStr);

        if (!"1".Equals(result.ReturnCode) || string.IsNullOrEmpty(result.AuthCode))
        {
            In_App_Purchas.ShowMessage("try_agine_later");
            return;
        }

        authCode = result.AuthCode;
        MyCardPayment.StartPay(authCode, PayResult);
    }

    private void PayResult(string sdkResult)
    {
        SDKResult result = JsonMapper.ToObject<SDKResult>(sdkResult);

        if (!"3".Equals(result.PayResult))
        {
            In_App_Purchas.ShowMessage("try_agine_later");
            return;
        }

        // The pack is granted under the store product id with the same gem count; the server's
        // auth code is the receipt.
        WWWForm form = new WWWForm();
        form.AddField("cmd", AES.AESEncrypt256("req_buy_gem"));
        form.AddField("user_id", AES.AESEncrypt256(UserData.userInfo.UserID));
        form.AddField("product_id", AES.AESEncrypt256(In_App_Purchas.GetProductId(payItem.gemCount)));
        form.AddField("receipt", AES.AESEncrypt256(authCode));

        StartCoroutine(WebManager.Instance.RequestWebServer("/shop/buyGem", form, (string wwwStr) => In_App_Purchas.GemsGranted(wwwStr)));
    }
}
