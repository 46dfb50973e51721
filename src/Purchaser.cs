/*
 * Sells the game's six store products through Unity IAP and applies each delivered purchase to the
 * player's data. Start initializes the store once per process, and OnInitialized then stores the
 * controller and extension provider in static fields that every buy and restore call checks first.
 * BuyItem and RestorePurchases save the caller's delegate. The store answers later through
 * ProcessPurchase or OnPurchaseFailed, and both lead into CallbackResult, which invokes that saved
 * delegate and then sends TapDB charge events. Ids map to the Type enum both ways: a switch for
 * buying and GetTypeByProductId for results.
 */
using com.norriria.gameworks;
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;

public class Purchaser : MonoBehaviour, IStoreListener
{
    public static string productIdAdDelete = "jp.braritor.darkblood.addelete";
    public static string productIdBoost = "jp.braritor.darkblood.boost";
    public static string productIdStone30 = "jp.braritor.darkblood.stone30";
    public static string productIdStone100 = "jp.braritor.darkblood.stone100";
    public static string productIdStone200 = "jp.braritor.darkblood.stone200";
    public static string productIdStone500 = "jp.braritor.darkblood.stone500";

    /// <summary>
    /// Static, so an initialized store outlives any single Purchaser; both stay null until
    /// OnInitialized runs, and IsInitialized requires both.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    // The store keeps the first Purchaser as its listener, so the live scene's data and callback are shared.
    private static PlayerData playerData;
    /// <summary>
    /// Holds only the most recent delegate given to BuyItem or RestorePurchases; every later store
    /// result, even one for an earlier request, goes to it.
    /// </summary>
    private static OnCallbackPurchase callbackPurchase;

    /// <summary>
    /// Delay used only by StartDelayCallback before it forwards a result.
    /// </summary>
    [SerializeField]
    private float intervalDebugDelayPurchase = 2f;

    /// <summary>
    /// None is the fallback for ids GetTypeByProductId does not know and for results tied to no
    /// product, such as restores.
    /// </summary>
    public enum Type
    {
        None,
        Stone30,
        Stone100,
        Stone200,
        Stone500,
        AdDelete,
        Boost
    }

    /// <summary>
    /// failureReason is PurchaseFailureReason.Unknown on successes and restores because
    /// CallbackResult defaults it; only OnPurchaseFailed passes the store's own reason.
    /// </summary>
    public delegate void OnCallbackPurchase(Type typeSelect, bool isSuccess, PurchaseFailureReason failureReason);

    /// <summary>
    /// playerData is refreshed on every Start, but initialization is requested only while no
    /// controller has arrived, so a later Purchaser reuses the existing store.
    /// </summary>
    void Start()
    {
        playerData = PlayerData.GetInstance();
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        // Registers four consumable stone packs, which can be bought repeatedly, and two
        // non-consumables, which the store treats as owned once bought. Initialize is asynchronous
        // and answers through OnInitialized or OnInitializeFailed on this object.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(productIdStone30, ProductType.Consumable);
        builder.AddProduct(productIdStone100, ProductType.Consumable);
        builder.AddProduct(productIdStone200, ProductType.Consumable);
        builder.AddProduct(productIdStone500, ProductType.Consumable);
        builder.AddProduct(productIdAdDelete, ProductType.NonConsumable);
        builder.AddProduct(productIdBoost, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyItem(Type type, OnCallbackPurchase callback)
    {
        // The delegate is saved before the switch, so even Type.None, which matches no case and
        // buys nothing, replaces the previous callback.
        callbackPurchase = callback;
        switch (type)
        {
            case Type.Stone30:
                BuyProductID(productIdStone30);
                break;
            case Type.Stone100:
                BuyProductID(productIdStone100);
                break;
            case Type.Stone200:
                BuyProductID(productIdStone200);
                break;
            case Type.Stone500:
                BuyProductID(productIdStone500);
                break;
            case Type.AdDelete:
                BuyProductID(productIdAdDelete);
                break;
            case Type.Boost:
                BuyProductID(productIdBoost);
                break;
        }
    }

    void BuyProductID(string productId)
    {
        // When the store is not ready, or the product is missing or not purchasable, this only
        // logs; no callback is invoked, so the caller gets no result for that request.
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // InitiatePurchase returns at once; the outcome arrives later through
                // ProcessPurchase or OnPurchaseFailed.
                m_StoreController.InitiatePurchase(product);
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

    public void RestorePurchases(OnCallbackPurchase callback)
    {
        callbackPurchase = callback;
        // Unlike BuyProductID, an uninitialized store here is reported through the callback as a
        // failure with Type.None.
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            CallbackResult(Type.None, false);
            return;
        }

        // Only Apple players get a restore request; other platforms log and return without
        // invoking the callback.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // The lambda reports only whether the restore request succeeded; restored items arrive
            // separately through ProcessPurchase, each with its own callback.
            apple.RestoreTransactions((result) =>
            {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                CallbackResult(Type.None, result);
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }
    /// <summary>
    /// Store callback on successful initialization; from here on IsInitialized returns true.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    /// <summary>
    /// Leaves both static fields null, so later buys log and stop, and the next Purchaser Start
    /// requests initialization again.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Runs once for each delivered purchase: the definition id picks the Type, the matching grant
    /// is applied, and the result is reported. Returning Complete in every branch, unknown ids
    /// included, tells the store the transaction is finished, so it is not delivered again.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        var product = args.purchasedProduct;
        var productId = product.definition.id;
        var type = GetTypeByProductId(productId);

        switch (type)
        {
            case Type.Stone30:
                AddCrystal(30);
                CallbackResult(type, true);
                break;
            case Type.Stone100:
                AddCrystal(100);
                CallbackResult(type, true);
                break;
            case Type.Stone200:
                AddCrystal(200);
                CallbackResult(type, true);
                break;
            case Type.Stone500:
                AddCrystal(500);
                CallbackResult(type, true);
                break;
            case Type.AdDelete:
                DeleteAd();
                CallbackResult(type, true);
                break;
            case Type.Boost:
                BoostGrowth();
                CallbackResult(type, true);
                break;
            default:
                // 不明な商品ID
                Debug.LogError(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
                CallbackResult(Purchaser.Type.None, false);
                break;
        }

        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Store callback for a failed or cancelled purchase; the type looked up from storeSpecificId
    /// is sent with the store's reason so the caller can word it with GetErrorMessage.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        var productId = product.definition.storeSpecificId;
        var type = GetTypeByProductId(productId);
        CallbackResult(type, false, failureReason);
    }


    /// <summary>
    /// Exact, case-sensitive comparison against the six id constants; anything else, null included,
    /// yields Type.None.
    /// </summary>
    private Type GetTypeByProductId(string productId)
    {
        Type type = Type.None;
        if (string.Equals(productId, productIdStone30))
        {
            type = Type.Stone30;
        }
        else if (string.Equals(productId, productIdStone100))
        {
            type = Type.Stone100;
        }
        else if (string.Equals(productId, productIdStone200))
        {
            type = Type.Stone200;
        }
        else if (string.Equals(productId, productIdStone500))
        {
            type = Type.Stone500;
        }
        else if (string.Equals(productId, productIdAdDelete))
        {
            type = Type.AdDelete;
        }
        else if (string.Equals(productId, productIdBoost))
        {
            type = Type.Boost;
        }
        return type;
    }

    /// <summary>
    /// Each grant helper changes PlayerData first and then calls ShowStatus(false), so that call
    /// runs after the new value is stored.
    /// </summary>
    private void AddCrystal(int num)
    {
        Debug.Log("AddCrystal:" + num);
        playerData.AddCrystal(num);
        PlayerStatus.GetInstance().ShowStatus(false);
    }

    private void DeleteAd()
    {
        Debug.Log("DeleteAd");
        // Assigning true is idempotent, so a restore that replays this non-consumable leaves the
        // same state.
        playerData.IsDeletedAd = true;
        PlayerStatus.GetInstance().ShowStatus(false);
    }

    private void BoostGrowth()
    {
        Debug.Log("Boost");
        playerData.IsGrowthBoost = true;
        PlayerStatus.GetInstance().ShowStatus(false);
    }

    /// <summary>
    /// The caller's delegate runs first, then the three TapDB charge calls follow whatever
    /// isSuccess is. The amount passed is ketFor30Stone times 100: Stone100 maps to 12, giving
    /// 1200; Boost and None match no case and send 0.
    /// </summary>
    private void CallbackResult(Type type, bool isSuccess, PurchaseFailureReason failureReason = PurchaseFailureReason.Unknown)
    {
        int ketFor30Stone = 0;
        switch (type)
        {
            case Type.Stone30:
                ketFor30Stone = 6;
                break;
            case Type.Stone100:
                ketFor30Stone = 12;
                break;
            case Type.Stone200:
                ketFor30Stone = 18;
                break;
            case Type.Stone500:
                ketFor30Stone = 36;
                break;
            case Type.AdDelete:
                ketFor30Stone = 12;
                break;
        }

        CallbackResultExec(type, isSuccess, failureReason);

        TapDB.onChargeRequest(string.Empty, type.ToString(), ketFor30Stone * 100, string.Empty, 1, string.Empty);
        TapDB.onChargeSuccess(string.Empty);
        TapDB.onChargeOnlySuccess(string.Empty, string.Empty, ketFor30Stone * 100, "rmb", 100, "1");
    }

    /// <summary>
    /// The null check lets results that arrive before any delegate is saved pass without a call.
    /// </summary>
    private void CallbackResultExec(Type type, bool isSuccess, PurchaseFailureReason failureReason)
    {
        if (callbackPurchase != null) callbackPurchase(type, isSuccess, failureReason);
    }

    /// <summary>
    /// Forwards a result after intervalDebugDelayPurchase seconds, 2 by default; it runs only when
    /// started with StartCoroutine.
    /// </summary>
    IEnumerator StartDelayCallback(Type type, bool isSuccess, PurchaseFailureReason failureReason)
    {
        yield return new WaitForSeconds(intervalDebugDelayPurchase);
        CallbackResultExec(type, isSuccess, failureReason);
    }

    /// <summary>
    /// Maps each store failure reason to a localized message; reasons without a case, Unknown
    /// included, get the generic unknown-error text.
    /// </summary>
    public string GetErrorMessage(PurchaseFailureReason failureReason)
    {
        string msg = string.Empty;
        switch (failureReason)
        {
            case PurchaseFailureReason.UserCancelled:
                msg = StringData.Get(Str.P_ERROR_PURCHASE_CANCEL);
                break;
            case PurchaseFailureReason.SignatureInvalid:
                msg = StringData.Get(Str.P_ERROR_SIGNATURE_INVALID);
                break;
            case PurchaseFailureReason.DuplicateTransaction:
                msg = StringData.Get(Str.P_ERROR_DUPLICATE_TRANSACTION);
                break;
            case PurchaseFailureReason.ExistingPurchasePending:
                msg = StringData.Get(Str.P_ERROR_EXISTING_PURCHASE_PENDING);
                break;
            case PurchaseFailureReason.PaymentDeclined:
                msg = StringData.Get(Str.P_ERROR_PAYMENT_DECLINED);
                break;
            case PurchaseFailureReason.ProductUnavailable:
                msg = StringData.Get(Str.P_ERROR_PRODUCT_UNAVAILABLE);
                break;
            case PurchaseFailureReason.PurchasingUnavailable:
                msg = StringData.Get(Str.P_ERROR_PURCHASING_UNAVAILABLE);
                break;
            default:
                msg = StringData.Get(Str.P_ERROR_UNKNOWN);
                break;
        }
        return msg;
    }

    /// <summary>
    /// Calls GetErrorMessage once per handled reason plus Unknown and discards the results.
    /// </summary>
    void TestString()
    {
        GetErrorMessage(PurchaseFailureReason.UserCancelled);
        GetErrorMessage(PurchaseFailureReason.SignatureInvalid);
        GetErrorMessage(PurchaseFailureReason.DuplicateTransaction);
        GetErrorMessage(PurchaseFailureReason.ExistingPurchasePending);
        GetErrorMessage(PurchaseFailureReason.PaymentDeclined);
        GetErrorMessage(PurchaseFailureReason.ProductUnavailable);
        GetErrorMessage(PurchaseFailureReason.PurchasingUnavailable);
        GetErrorMessage(PurchaseFailureReason.Unknown);
    }
}
