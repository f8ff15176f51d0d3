/*
 * Data types for in-app purchases: serializable product definitions from the build configuration,
 * per-product store entries that GameEngineInAppPurchase fills in, and result objects passed with
 * purchase events.
 */
using UnityEngine;
using System;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

/// <summary>
/// The order of these definitions in the build configuration gives the indexes used by the
/// index-based purchase methods.
/// </summary>
[System.Serializable]
public class GameEngineInAppProductDefinition
{
    public string identifier;
    public string productTypeTag;
    public bool isConsumable = false;
    public bool disablesAds = false;
}

[System.Serializable]
public class GameEngineInAppObfuscator
{
    public string data;
    public string order;
    public int key;
}

/// <summary>
/// Title and price fields stay null until store initialization supplies them.
/// </summary>
public class GameEngineInAppPurchaseProduct
{
    public string productIdentifier;
    public string title;
    public string price;
    public string formattedPrice;
    public bool isConsumable;
    public string currencyCode;
    public decimal priceDecimal;
}

/// <summary>
/// Every constructor looks up the definition by productId through the purchase singleton, so
/// productDefinition is null for IDs that are not configured; only the failure constructor sets
/// error.
/// </summary>
public class GameEngineInAppPurchaseProductResult
{
    public Product  product;
    public string   productId;
    public GameEngineInAppProductDefinition productDefinition;
    public string   error;

    public GameEngineInAppPurchaseProductResult(Product _product)
    {
        this.product       = _product;
        this.productId     = this.product.definition.storeSpecificId;
        this.productDefinition = GameEngineSingleton<GameEngineInAppPurchase>.Instance.GetProductDefinitionByIdentifier(this.productId);
    }

    /// <summary>
    /// Used when only an ID is known, so product stays null and callers must not dereference it.
    /// </summary>
    public GameEngineInAppPurchaseProductResult(string _productId)
    {
        this.product = null;
        this.productId = _productId;
        this.productDefinition = GameEngineSingleton<GameEngineInAppPurchase>.Instance.GetProductDefinitionByIdentifier(this.productId);
    }

    public GameEngineInAppPurchaseProductResult(Product _product, string errorReason)
    {
        this.product = _product;
        this.productId = this.product.definition.storeSpecificId;
        this.productDefinition = GameEngineSingleton<GameEngineInAppPurchase>.Instance.GetProductDefinitionByIdentifier(this.productId);
        this.error = errorReason;
    }
}
