using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Store purchases of gem packs: initialises the store with the gem products, starts and restores
/// purchases, and has the server grant the gems of a paid purchase before it is confirmed.
/// </summary>
public class In_App_Purchas : MonoBehaviour, IStoreListener
{
    public static In_App_Purchas Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(In_App_Purchas)) as In_App_Purchas;
            }

            return instance;
        }
    }
    static In_App_Purchas instance = null;

    /// <summary>
    /// Store product id to gem count; the packs are the ones ShopPayItem has sprites and names
    /// for (40, 140, 300), the first being In_App_Test's product.
    /// </summary>
    private static readonly Dictionary<string, string> gemProducts = new Dictionary<string, string>
    {
        { "shop.gem01", "40" },
        { "shop.gem02", "140" },
        { "shop.gem03", "300" },
    };

    private IStoreController controller;
    private IAppleExtensions appleExtensions;
    private int purchaseCount;      // 복원 중 받은 구매 수

    /// <summary>
    /// The store's products, or null until the store has initialised.
    /// </summary>
    public Product[] Products
    {
        get { return controller == null ? null : controller.products.all; }
    }

    public static string GetGem(string productId)
    {
        string gem;
        return gemProducts.TryGetValue(productId, out gem) ? gem : "0";
    }

    /// <summary>
    /// The product id of the gem pack with this gem count, or an empty string.
    /// </summary>
    public static string GetProductId(string gemCount)
    {
        foreach (KeyValuePair<string, string> product in gemProducts)
        {
            if (product.Value.Equals(gemCount))
            {
                return product.Key;
            }
        }
        return string.Empty;
    }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (string productId in gemProducts.Keys)
        {
            builder.AddProduct(productId, ProductType.Consumable, new IDs
            {
                { productId, GooglePlay.Name },
            });
        }

        UnityPurchasing.Initialize(this, builder);
    }

    public void buyItem(string productId)
    {
        SoundManager.Instance.ButtonTouchSound();

        if (controller == null)
        {
            ShowMessage("try_agine_later");
            return;
        }
        controller.InitiatePurchase(productId);
    }

    public void Restore()
    {
        if (appleExtensions == null)
        {
            ShowMessage("try_agine_later");
            return;
        }

        purchaseCount = 0;
        // Restored purchases arrive through ProcessPurchase before the callback.
        appleExtensions.RestoreTransactions((bool result) =>
        {
            if (!result)
            {
                ShowMessage("try_agine_later");
            }
            else if (purchaseCount == 0)
            {
                Debug.Log("Restore: no purchases to restore");
                ShowMessage("restore_nothing");
            }
        });
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        appleExtensions = extensions.GetExtension<IAppleExtensions>();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log(error);
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.Log(p);
        // The player cancelling needs no message.
        if (p != PurchaseFailureReason.UserCancelled)
        {
            ShowMessage("try_agine_later");
        }
    }

    /// <summary>
    /// The purchase stays pending until the server has granted its gems, so an unanswered one is
    /// delivered again by the store.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        purchaseCount++;
        Product product = e.purchasedProduct;

        WWWForm form = new WWWForm();
        form.AddField("cmd", AES.AESEncrypt256("req_buy_gem"));
        form.AddField("user_id", AES.AESEncrypt256(UserData.userInfo.UserID));
        form.AddField("product_id", AES.AESEncrypt256(product.definition.id));
        form.AddField("receipt", AES.AESEncrypt256(product.receipt));

        StartCoroutine(WebManager.Instance.RequestWebServer("/shop/buyGem", form, (string wwwStr) =>
        {
            if (GemsGranted(wwwStr))
            {
                controller.ConfirmPendingPurchase(product);
            }
        }));

        return PurchaseProcessingResult.Pending;
    }

    /// <summary>
    /// Reads the server's answer to /shop/buyGem (store or MyCard): shows the granted gems, or
    /// tells the player why none were granted.
    /// </summary>
    public static bool GemsGranted(string wwwStr)
    {
        if (wwwStr == null)
        {
            ShowMessage("server_not_response_title");
            return false;
        }

        SerializeGemBuyResult result = JsonUtility.FromJson<SerializeGemBuyResult>(wwwStr);

        if (result.resultCode != 1)
        {
            ShowMessage(result.resultCode == 2 ? "server_not_response_title" : "user_request_error");
            return false;
        }
        UserData.userInfo.GemCount = result.currentGemCount;
        LobbyUI_Manager.Instance.RenewalText();
        return true;
    }

    public static void ShowMessage(string key)
    {
        PopupMenu popupMenu = PopupManager.popupMenu;
        popupMenu.SetOneButton(Local_UGUI_Text.language_ui_text[key], Local_UGUI_Text.language_ui_text["popup_ok"], null);
        popupMenu.PopupObject.SetActive(true);
    }
}
