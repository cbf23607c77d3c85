/*
 * Sets up Unity IAP with a single consumable gem product mapped to its Google Play ID, and starts
 * initialization on Start with this component as the store listener. The callbacks only log:
 * localized prices of purchasable products on success, and the reason on failure; ProcessPurchase
 * reports every purchase as Complete.
 */
using UnityEngine;
using UnityEngine.Purchasing;

[System.Serializable]
public class SerializeGemBuyResult
{
    public int resultCode;
    public int currentGemCount;
    public string transactionId;
}

public class In_App_Test : MonoBehaviour, IStoreListener
{
    private IStoreController m_Controller;
    private IAppleExtensions m_AppleExtensions;

    /// <summary>
    /// Used both as the store-independent product ID and as the Google Play product ID.
    /// </summary>
    public const string productId1 = "shop.gem01";

    private void Start()
    {
        var module = StandardPurchasingModule.Instance();

        var builder = ConfigurationBuilder.Instance(module);

        builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");

        builder.AddProduct(productId1, ProductType.Consumable, new IDs
        {
            { productId1, GooglePlay.Name },
        });

        // Initialization is asynchronous; its outcome arrives through OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        foreach (Product product in controller.products.all)
        {
            if (product.availableToPurchase)
            {
                Debug.Log(product.metadata.localizedPrice);
            }
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log(error);
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.Log(p);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Complete tells Unity IAP the purchase needs no further confirmation.
        return PurchaseProcessingResult.Complete;
    }
}
