/*
 * Connects Unity IAP to the game. Start registers each configured product with the builder, adds
 * an unpriced entry to availableProducts and calls UnityPurchasing.Initialize; OnInitialized keeps
 * the controller and fills in localized store data. A purchase runs PurchaseProduct, then
 * controller.InitiatePurchase, then ProcessPurchase, which queues the product, raises
 * productPurchasedEvent and returns Pending in every case. The game must later call
 * ConfirmPurchase to take the product out of the queue and confirm it with the store.
 * ProcessPendingPurchases raises the event again for each queued product, and OnPurchaseFailed
 * raises productFailedEvent and reports the failure to analytics.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

[Prefab("")]
public class GameEngineInAppPurchase : GameEngineSingleton<GameEngineInAppPurchase>, IStoreListener
{
    /// <summary>
    /// Null until OnInitialized; PurchaseProduct and ConfirmPurchase return false while it is null.
    /// </summary>
    private IStoreController controller;
    private IExtensionProvider extensions;

    [HideInInspector]
    public bool billingSupported;

    [HideInInspector]
    public List<GameEngineInAppPurchaseProduct> availableProducts;

    private string lastTriedPurchaseProduct;

    public static event Action<GameEngineInAppPurchaseProductResult> productPurchasedEvent;
    public static event Action<GameEngineInAppPurchaseProductResult> productFailedEvent;

    /// <summary>
    /// Products already handed to the game but not yet confirmed; ProcessPurchase uses it to stop a
    /// product from being queued twice.
    /// </summary>
    public List<Product> pendingPurchases; 

    void Awake()
    {
        // Created in Awake so the list exists before Start starts store initialization and before
        // any purchase callback can arrive.
        this.pendingPurchases = new List<Product>();
    }

    void Start()
    {
        this.availableProducts = new List<GameEngineInAppPurchaseProduct>();

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (var product in GameEngine.buildConfiguration.inAppProducts)
        {
            GameEngineInAppPurchaseProduct newProduct = new GameEngineInAppPurchaseProduct();

            //Until we get an answer from our servers, assume platform is supported (desktop never reaches OnInitialized)
            builder.AddProduct(product.identifier, product.isConsumable ? ProductType.Consumable : ProductType.NonConsumable);
            newProduct.productIdentifier = product.identifier;
            newProduct.title = null;
            newProduct.price = null;
            newProduct.formattedPrice = null;
            newProduct.isConsumable = product.isConsumable;
            this.availableProducts.Add(newProduct);

        }

        this.billingSupported = true;
        builder.Configure<IGooglePlayConfiguration>().SetPublicKey(GameEngine.buildConfiguration.android_googleLicenseKey);

        // Initialization runs asynchronously; the result arrives on this object through
        // OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    /// <param name="controller"></param>
    /// <param name="extensions"></param>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        string productStringInfo = string.Empty;

        this.controller = controller;
        this.extensions = extensions;

        foreach( Product product in controller.products.all )
        {
            // Store products are matched by storeSpecificId against the configured identifiers, so
            // a product whose store ID differs from its configured identifier gets no metadata and
            // is skipped.
            GameEngineInAppPurchaseProduct availableProduct = this.GetProductByIdentifier(product.definition.storeSpecificId);
            if (availableProduct == null)
            {
                continue;
            }
            availableProduct.productIdentifier = product.definition.storeSpecificId;
            availableProduct.title             = product.metadata.localizedTitle;
            availableProduct.price             = product.metadata.localizedPriceString;
            // price and formattedPrice both receive the same localized price string; the numeric
            // amount goes to priceDecimal.
            availableProduct.formattedPrice    = product.metadata.localizedPriceString;
            availableProduct.currencyCode      = product.metadata.isoCurrencyCode;
            availableProduct.priceDecimal      = product.metadata.localizedPrice;

            productStringInfo = GameEngineMisc.AddStringList(productStringInfo, "(" + availableProduct.productIdentifier + "," + availableProduct.title + "," + availableProduct.formattedPrice + ")");
        }
    }

    /// <param name="error"></param>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        this.billingSupported = false;
    }

    /// <param name="e"></param>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // A product that is already queued is logged to the player account and left pending
        // without raising productPurchasedEvent again.
        foreach ( Product product in this.pendingPurchases )
        {
            if (product.definition.storeSpecificId == e.purchasedProduct.definition.storeSpecificId)
            {
                GameEngineSingleton<PlayerAccount>.Instance.WritePurchaseEvent(false, e.purchasedProduct.definition.storeSpecificId, "Purchase already processing, ignoring");
                return PurchaseProcessingResult.Pending;

            }
        }
        this.pendingPurchases.Add(e.purchasedProduct);

        if (productPurchasedEvent != null)
        {
            productPurchasedEvent(new GameEngineInAppPurchaseProductResult(e.purchasedProduct));
        }
        // Pending keeps the transaction open with the store until ConfirmPendingPurchase is
        // called, so an unconfirmed purchase can be delivered again later.
        return PurchaseProcessingResult.Pending;
    }

    public void ProcessPendingPurchases()
    {
        // create new list to avoid locking/removing
        var copyPurchases = new List<Product>(this.pendingPurchases);
        // Raises the event for each queued product; looping over the copy lets handlers call
        // ConfirmPurchase, which removes entries from the original list, without breaking the
        // loop.
        foreach (Product product in copyPurchases)
        {
            Debug.Log("ProcessPendingPurchases: " + product.definition.storeSpecificId);

            if (productPurchasedEvent != null)
            {
                productPurchasedEvent(new GameEngineInAppPurchaseProductResult(product));
            }
        }
        
    }

    /// <summary>
    /// Returns false unless the product is configured, billing is supported, the controller exists
    /// and the ID is in the pending queue. The queue is matched by productId, while the product
    /// argument is the one confirmed with the store.
    /// </summary>
    public bool ConfirmPurchase(Product product, string productId)
    {
        GameEngineInAppPurchaseProduct item = this.GetProductByIdentifier(productId);
        if (item == null)
        {
            return false;
        }
        if (!this.billingSupported)
        {
            return false;
        }
        if (this.controller == null)
        {
            return false;
        }

        foreach (Product p in this.pendingPurchases)
        {
            if (p.definition.storeSpecificId == productId)
            {
                // Removing an item inside the foreach works only because the method returns right
                // after; just the first matching entry is removed.
                this.pendingPurchases.Remove(p);
                this.controller.ConfirmPendingPurchase(product);

                return true;
            }
        }
        Debug.LogWarning("ConfirmPurchase: " + productId + " not pending. Ignoring");
        return false;
    }

    /// <param name="item"></param>
    /// <param name="failreason"></param>
    public void OnPurchaseFailed(Product item, PurchaseFailureReason failreason)
    {
        Debug.Log("GameEngineInAppPurchase: Purchase failed for " + item.definition.storeSpecificId + ", reason: " + failreason );

        if (productFailedEvent != null)
        {
            // The failure reason's enum name travels in the result's error field.
            productFailedEvent(new GameEngineInAppPurchaseProductResult(item, failreason.ToString()));
        }

        if (failreason.ToString() != null)
        {
            GameEngineSingleton<GameEngineAnalytics>.Instance.PurchaseFailed(item.definition.storeSpecificId, failreason.ToString());
        }
    }


    public void RestorePurchases()
    {
        lastTriedPurchaseProduct = null;
        if (this.extensions == null)
        {
            return;
        }
    }

    /// <param name="index"></param>
    public bool PurchaseProduct(int index)
    {
        // Same null, range and empty-identifier guard as the other index overloads.
        if ((GameEngine.buildConfiguration.inAppProducts == null) || (GameEngine.buildConfiguration.inAppProducts.Length <= index) || (string.IsNullOrEmpty(GameEngine.buildConfiguration.inAppProducts[index].identifier)))
        {
            Debug.LogWarning("GameEngineInAppPurchase: Can't purchase index " + index + ", not set");
            return false;
        }
        string status = String.Empty;
        // The status text from the string overload is discarded here; callers of this overload
        // only get the bool.
        return PurchaseProduct(GameEngine.buildConfiguration.inAppProducts[index].identifier, ref status);
    }

    /// <param name="productId"></param>
    /// <param name="status"></param>
    public bool PurchaseProduct(string productId, ref string status)
    {
        GameEngineInAppPurchaseProduct product = this.GetProductByIdentifier(productId);
        if (product == null)
        {
            status = "Product not available";
            return false;
        }
        if (!this.billingSupported)
        {
            status = "Billing not supported";
            return false;
        }
        if (this.controller == null)
        {
            status = "No IStoreController";
            return false;
        }

        status = "Ok for controller.InitiatePurchase";

        // The analytics request and the lastTriedPurchaseProduct record happen before the store
        // call, even if the purchase later fails.
        GameEngineSingleton<GameEngineAnalytics>.Instance.PurchaseRequest(product.productIdentifier);
        this.lastTriedPurchaseProduct = product.productIdentifier;
        // Returns true as soon as the purchase is started; the outcome arrives later through
        // ProcessPurchase or OnPurchaseFailed.
        this.controller.InitiatePurchase(product.productIdentifier);
        return true;
    }

    /// <param name="productId"></param>
    public GameEngineInAppPurchaseProduct GetProductByIdentifier(string productId)
    {
        // A null or empty ID returns null without searching.
        if (string.IsNullOrEmpty(productId))
        {
            return null;
        }
        foreach (GameEngineInAppPurchaseProduct p in this.availableProducts)
        {
            if (p.productIdentifier == productId)
            {
                return p;
            }
        }
        return null;
    }

    /// <param name="productId"></param>
    public GameEngineInAppProductDefinition GetProductDefinitionByIdentifier(string productId)
    {
        // Searches the configured definitions rather than store metadata, so the result does not
        // depend on store initialization; returns null when nothing matches.
        foreach (GameEngineInAppProductDefinition p in GameEngine.buildConfiguration.inAppProducts)
        {
            if (p.identifier == productId )
            {
                return p;
            }
        }
        return null;
    }


    /// <summary>
    /// Determines whether the given productId is available.
    /// </summary>
    /// <param name="productId">Product identifier.</param>
    public bool isProductAvailable(string productId)
    {
        // Checks only the configured entries, so a product counts as available even before the
        // store has supplied its metadata.
        foreach (GameEngineInAppPurchaseProduct p in this.availableProducts)
        {
            if (p.productIdentifier == productId)
            {
                return true;
            }
        }
        return false;
    }

    /// <param name="index"></param>
    public bool isProductAvailable(int index)
    {
        if ((GameEngine.buildConfiguration.inAppProducts == null) || (GameEngine.buildConfiguration.inAppProducts.Length <= index) || (string.IsNullOrEmpty(GameEngine.buildConfiguration.inAppProducts[index].identifier)))
        {
            return false;
        }

        return false;
    }

    /// <param name="productID"></param>
    public int GetProductIndex(string productID)
    {
        if (GameEngine.buildConfiguration.inAppProducts == null)
        {
            return -1;
        }

        // Returns the position in the configured array; for example, identifiers a, b, c and "c"
        // give 2, and a missing ID gives -1.
        int index = 0;
        foreach (GameEngineInAppProductDefinition p in GameEngine.buildConfiguration.inAppProducts)
        {
            if (p.identifier == productID)
            {
                return index;
            }
            index++;
        }
        return -1;
    }

    public bool ShouldShowInApps()
    {
        // The remote config switch is checked first and counts as false when the key is missing;
        // in-apps are shown only when it is off, the build supports them and at least one product
        // is configured.
        if (GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getBool("Pricing/InAppsDisabled", false))
        {
            return false;
        }

        if (!GameEngine.buildConfiguration.inAppSupported)
        { 
            return false;
        }

        if ((GameEngine.buildConfiguration.inAppProducts == null) || (GameEngine.buildConfiguration.inAppProducts.Length == 0))
        {
            return false; 
        }

        return true;
    }

   
}
