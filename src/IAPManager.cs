/*
 * Drives Unity IAP for consumable shop items. InitialPurchasing registers the sku of every shop
 * template and starts initialization. OnInitialized keeps the controller and confirms pending
 * purchases. ProcessPurchase grants the item, records analytics and syncs with the server. Buying
 * goes through BuyConsumable, which sends a notification instead of purchasing when the store is
 * not ready or the product is unavailable.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UNetPkg;

public class PurchaseNotify
{
    public const string PurchaseNotInitialize = "PurchaseNotInitialize";
    public const string ProductNotFind = "ProductNotFind";
    public const string PurchaseFail = "PurchaseFail";
}

public class IAPManager : MonoBehaviour, IStoreListener 
{
    private IStoreController mController;
    private IExtensionProvider mExtension;
    static IAPManager _instance = null;
    public bool bOpenIAP;

    public static IAPManager Instance
    {
        get
        {
            return _instance;
        }
    }

    void Start()
    {
        _instance = this;
        DontDestroyOnLoad(this);
    }

    public void InitialPurchasing()
    {
        ConfigurationBuilder configbuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        IGooglePlayConfiguration config = configbuilder.Configure<IGooglePlayConfiguration>();
        config.SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");

        for (int i = 0; i < ProxyManager.shopTemplateProxy.GetDataCount(); i++)
        {
            ShopTemplate template = ProxyManager.shopTemplateProxy.GetTemplateByIndex(i);
            configbuilder.AddProduct(template.sku, ProductType.Consumable);
        }

        UnityPurchasing.Initialize(this, configbuilder);
    }


    /// <summary>
    /// Confirms every known product as pending, so transactions left unconfirmed from earlier
    /// sessions are closed. Instance.GetProducts relies on Start having set _instance to this
    /// object.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        mController = controller;
        mExtension = extensions;

        ProductCollection collectedProducts = Instance.GetProducts();
        for (int i = 0; i < collectedProducts.all.Length; i++)
        {
            mController.ConfirmPendingPurchase(collectedProducts.all[i]);

            //线上可能大量有未确认交易
        }
    }

    /// <summary>
    /// A template with no pack has its coin plus bonus, negated, passed to GoldChange and sends
    /// "ShopItemGet". A template with a pack finishes the matching Gift activity instead. Complete
    /// is also returned when the sku has no template, so such a purchase is finalized without any
    /// grant.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string cfgSku = args.purchasedProduct.definition.id;
        ShopTemplate info = ProxyManager.shopTemplateProxy.GetTemplateBySku(cfgSku);
        if (info != null)
        {
            if (string.IsNullOrEmpty(info.pack))
            {
                ProxyManager.playerProxy.GoldChange(-1 * (info.coin + info.bonus));
                GameManager.GetSingleton().SendNotification("ShopItemGet", info.id);
            }
            else
            {
                Gift gift = (Gift)ProxyManager.activityProxy.GetActivity(Activity_Type.Gift);
                gift.FinishActivity(info.id);
            }

            AudioManager.Instance.PlayWavByName(SoundDefine.PAYMONEY);
            
            // The price is sent in hundredths. For example, a localizedPrice of 4.99 gives 499.
            int total = (int)(args.purchasedProduct.metadata.localizedPrice * 100);
            AnalyticsManager.Instance.NewBusnessEvnetGoogle(args.purchasedProduct.metadata.isoCurrencyCode, total,
                GA_ItemType.CoinPack, info.sku, StateManager.Instance.GetCurrentGAMESTATE() == GAME_STATE.GAME_STATE_TOWN ? GA_Cart.Scense : GA_Cart.Game, args.purchasedProduct.receipt, args.purchasedProduct.transactionID);
            ProxyManager.playerProxy.goldBuy += info.coin + info.bonus;

            ProxyManager.playerProxy.RemoveFlag(1);
            AnalyticsManager.Instance.NewDesignEvent(GA_DesignEvent.PayOnCottage, ProxyManager.cottageProxy.Current);
            NetManager.Instance.SendData(0, PROTO_CODE.SYNC_PLAYER, new MsgSyncPlayerPayUp(info.sku).ToByte());
        }

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        GameManager.GetSingleton().SendNotification(PurchaseNotify.PurchaseFail, p.ToString());

    }

    /// <summary>
    /// Both values are set together in OnInitialized, so either being null means initialization has
    /// not completed.
    /// </summary>
    bool IsInitialized()
    {
        return mController != null && mExtension != null;
    }

    public void BuyConsumable(string productSku)
    {
        if (IsInitialized())
        {
            Product product = mController.products.WithID(productSku);
            if (product != null && product.availableToPurchase)
            {
                mController.InitiatePurchase(product);
            }
            else
            {
                GameManager.GetSingleton().SendNotification(PurchaseNotify.ProductNotFind);
            }
        }
        else
        {
            GameManager.GetSingleton().SendNotification(PurchaseNotify.PurchaseNotInitialize);

        }
    }

    /// <summary>
    /// Unlike BuyConsumable, this does not check initialization, so OnInitialized must have run
    /// first.
    /// </summary>
    public void OnPurchaseClicked(string productId)
    {
        mController.InitiatePurchase(productId);
    }

    public void OnInitializeFailed(InitializationFailureReason p)
    {

    }

    public Product GetPorductInfo(string productSku)
    {
        if (IsInitialized())
        {
            Product product = mController.products.WithID(productSku);
            return product;
        }

        return null;
    }

    public ProductCollection GetProducts()
    {
        return mController.products;
    }
}
