// Stand-in for the Google in-app billing plug-in: no store here, so it answers unpaid (a purchase fails as "not paid" unless a test sets GoogleIAB.TestPurchaseSucceeds); answers come on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase
{
    public string productId { get; set; }
    public string orderId { get; set; }
    public string originalJson { get; set; }
    public string signature { get; set; }

    public override string ToString() { return string.Format("<GooglePurchase> productId: {0}, orderId: {1}", productId, orderId); }
}

public class GoogleSkuInfo
{
    public string productId { get; set; }
    public string title { get; set; }
    public string description { get; set; }
    public string price { get; set; }
}

public class GoogleIABManager : MonoBehaviour
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal static void Raise(Action raise) { EngineHost.Post(raise); }

    internal static void BillingSupported() { Raise(() => { if (billingSupportedEvent != null) billingSupportedEvent(); }); }
    internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { Raise(() => { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus); }); }
    internal static void PurchaseSucceeded(GooglePurchase purchase) { Raise(() => { if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); }); }
    internal static void PurchaseFailed(string error) { Raise(() => { if (purchaseFailedEvent != null) purchaseFailedEvent(error); }); }
    internal static void ConsumeSucceeded(GooglePurchase purchase) { Raise(() => { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase); }); }
    internal static void ConsumeFailed(string error) { Raise(() => { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }); }
}

public class GoogleIAB
{
    /// <summary>Only a test's own call sets this; while false every purchase fails as not paid.</summary>
    public static bool TestPurchaseSucceeds;

    // Purchases made and not yet consumed, by product id.
    static readonly Dictionary<string, GooglePurchase> owned = new Dictionary<string, GooglePurchase>();
    static int orderCount;

    public static void init(string publicKey)
    {
        GoogleIABManager.BillingSupported();
    }

    public static void queryInventory(string[] skus)
    {
        var infos = new List<GoogleSkuInfo>();
        foreach (var sku in skus)
        {
            infos.Add(new GoogleSkuInfo { productId = sku, title = sku, description = "", price = "" });
        }
        GoogleIABManager.QueryInventorySucceeded(new List<GooglePurchase>(owned.Values), infos);
    }

    public static void purchaseProduct(string sku)
    {
        if (!TestPurchaseSucceeds)
        {
            GoogleIABManager.PurchaseFailed("not paid");
            return;
        }
        var orderId = "test-order-" + (++orderCount);
        var purchase = new GooglePurchase
        {
            productId = sku,
            orderId = orderId,
            originalJson = "{\"orderId\":\"" + orderId + "\",\"productId\":\"" + sku + "\",\"purchaseState\":0,\"purchaseToken\":\"" + orderId + "\"}",
            signature = "",
        };
        owned[sku] = purchase;
        GoogleIABManager.PurchaseSucceeded(purchase);
    }

    public static void consumeProduct(string sku)
    {
        GooglePurchase purchase;
        if (!owned.TryGetValue(sku, out purchase))
        {
            GoogleIABManager.ConsumeFailed("not owned: " + sku);
            return;
        }
        owned.Remove(sku);
        GoogleIABManager.ConsumeSucceeded(purchase);
    }
}
