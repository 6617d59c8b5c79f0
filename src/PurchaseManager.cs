using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The shop's link to the store (Unity IAP), set up on first use with the diamond packs of the shop,
/// one per DiamondBox. A paid pack is reported to the server with its receipt, and its diamonds are
/// added once the server accepts it; an unpaid or failed purchase adds nothing.
/// </summary>
public class PurchaseManager : IStoreListener
{
    private static PurchaseManager Instance;
    private static IStoreController Store;

    private static void Init()
    {
        if (Instance != null)
            return;
        Instance = new PurchaseManager();
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (DiamondBox box in Object.FindObjectsOfType<DiamondBox>())
            builder.AddProduct(box.purchasableId, ProductType.Consumable);
        UnityPurchasing.Initialize(Instance, builder);
    }

    /// <summary>
    /// The store's price of the product, or the fallback while the store has none.
    /// </summary>
    public static string GetPrice(string id, string fallback)
    {
        Init();
        Product product = Store == null ? null : Store.products.WithID(id);
        if (product == null || string.IsNullOrEmpty(product.metadata.localizedPriceString))
            return fallback;
        return product.metadata.localizedPriceString;
    }

    public static void Purchase(string id)
    {
        Init();
        if (Store == null)
        {
            Debug.LogError("Store not ready, " + id + " not bought");
            return;
        }
        Store.InitiatePurchase(id);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Store = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // The next use tries again.
        Debug.LogError("Store not available: " + error);
        Instance = null;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        string id = e.purchasedProduct.definition.id;
        int diamonds = 0;
        foreach (DiamondBox box in Object.FindObjectsOfType<DiamondBox>())
        {
            if (box.purchasableId == id)
                diamonds = box.AmountOfDiamonts;
        }
        NetworkAdapter.Instance.SendBoughtDiamonds(UserManager.Instance.User.Id, diamonds, e.purchasedProduct.receipt, delegate (OkRequest ok)
        {
            UserManager.Instance.User.Diamonds += diamonds;
            UserManager.Instance.SaveUser(false);
        }, delegate (string error)
        {
            Debug.LogError("Bought diamonds not accepted: " + error);
        });
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("Purchase failed: " + reason);
    }
}
