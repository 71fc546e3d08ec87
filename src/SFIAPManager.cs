using UnityEngine;
using UnityEngine.Purchasing;

public class SFIAPManager : MonoBehaviour, IStoreListener
{
    private IStoreController _storeController;
    private IExtensionProvider _storeExtensionProvider;

    public UnityEngine.Events.UnityAction OnIAPManagerInitializedAction;
    public UnityEngine.Events.UnityAction<bool> OnPurchaseCompletedAction;

    public static string CrystalsProduct1 = "chubbycat_crystals1";
    public static string CrystalsProduct2 = "chubbycat_crystals2";
    public static string CrystalsProduct3 = "chubbycat_crystals3";

    public static SFIAPManager Instance;

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            Instance = this;
        }
    }

    // Use this for initialization
    void Start()
    {
        if (_storeController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(CrystalsProduct1, ProductType.Consumable);
        builder.AddProduct(CrystalsProduct2, ProductType.Consumable);
        builder.AddProduct(CrystalsProduct3, ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        return _storeController != null && _storeExtensionProvider != null;
    }

    public void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = _storeController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                _storeController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");
            var apple = _storeExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) =>
            {
                Debug.Log("RestorePurchases continuing: " + result +
                    ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        _storeController = controller;
        _storeExtensionProvider = extensions;

        if (OnIAPManagerInitializedAction != null)
            OnIAPManagerInitializedAction();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        bool success = false;

		if (string.Equals(args.purchasedProduct.definition.id, CrystalsProduct1, System.StringComparison.Ordinal))
		{
			SFShopManager.GetInstance().AddItemAmount(SFItemType.Crystals, 200);
			success = true;
            SFAppMetrica.Instance.ReportEvent("Purchase1");
        }
        else if (string.Equals(args.purchasedProduct.definition.id, CrystalsProduct2, System.StringComparison.Ordinal))
		{
			SFShopManager.GetInstance().AddItemAmount(SFItemType.Crystals, 700);
			success = true;
            SFAppMetrica.Instance.ReportEvent("Purchase2");
        }
        else if (string.Equals(args.purchasedProduct.definition.id, CrystalsProduct3, System.StringComparison.Ordinal))
		{
            SFShopManager.GetInstance().AddItemAmount(SFItemType.Crystals, 1300);
			success = true;
            SFAppMetrica.Instance.ReportEvent("Purchase3");
        }
        else
        {
            SFDebug.LogError(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        if (success)
        {
            if (OnPurchaseCompletedAction != null)
            {
                OnPurchaseCompletedAction(true);
                OnPurchaseCompletedAction = null;
            }

            SFAppMetrica.Instance.ReportEvent("PurchaseAny");
            PlayerPrefs.SetInt("HasBought", 1);
            string name = "Purchase";
            JSONObject info = new JSONObject();
            info.AddField("sum", (float)args.purchasedProduct.metadata.localizedPrice);
            info.AddField("currency", args.purchasedProduct.metadata.isoCurrencyCode);
            info.AddField("items_in_basket", 1);
            info.AddField("checkout_as_guest", 0);

            var receiptJson = new JSONObject(args.purchasedProduct.receipt);
            var payloadJson = new JSONObject(receiptJson.GetField("Payload").str);
            var originalJson = payloadJson.GetField("json").str;
            SFDebug.Log("originaljson=" + originalJson);
            var signature = payloadJson.GetField("signature").str;
            SFDebug.Log("signature=" + signature);
#if UNITY_ANDROID
            KochavaUnity.Tracker.Android.SendEventWithGooglePlayStoreReceipt(name, info.ToString(), originalJson, signature);
#endif
            Debug.Log("transaction receipt=" + args.purchasedProduct.receipt);
        }

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        if (OnPurchaseCompletedAction != null)
        {
            OnPurchaseCompletedAction(false);
            OnPurchaseCompletedAction = null;
        }

        SFDebug.LogError("purchase failed called");
        if (product != null && product.definition != null)
        {
            SFDebug.LogError("product definition=" + product.definition);
        }
        SFDebug.LogError("failure reason=" + failureReason); 
    }

    private void ReportPurchase(Product product)
    {
        var receiptJson = new JSONObject(product.receipt);
        var payloadJson = new JSONObject(receiptJson.GetField("Payload").str);
        SFDebug.Log("payload=" + payloadJson);
        var originalJson = payloadJson.GetField("json").str;
        SFDebug.Log("originaljson=" + originalJson);
        var signature = payloadJson.GetField("signature").str;
        SFDebug.Log("signature=" + signature);
    }

    public void BuyPack(int packIndex)
    {
        string[] products = new string[]{ CrystalsProduct1, CrystalsProduct2, CrystalsProduct3 };
        BuyProductID(products[packIndex]);
    }

	public string GetProductPrice(int packIndex)
	{
		string[] products = new string[]{ CrystalsProduct1, CrystalsProduct2, CrystalsProduct3 };
		string productId = products[packIndex];
		if (!IsInitialized())
		{
			var str = PlayerPrefs.GetString("price" + productId, string.Empty);
			return str;
		}
		Product p = _storeController.products.WithID(productId);
		var priceString = p.metadata.localizedPriceString;
		PlayerPrefs.SetString("price" + productId, priceString);
		return priceString;
	}
}
