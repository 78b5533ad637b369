// Stand-in for the Google in-app billing plug-in: no store here, so it answers unpaid (a purchase fails as "not paid" unless a test sets GoogleIAB.TestPurchaseSucceeds); a paid purchase is signed for the server; answers come on a later frame.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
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

    // The products set up in the store (its console): product id -> title and yen price. Other ids are unknown to it.
    static readonly Dictionary<string, string[]> catalogue = new Dictionary<string, string[]>
    {
        ["com.example.game.diamond_10"] = new[] { "10 Diamonds", "¥120" },
        ["com.example.game.diamond_60"] = new[] { "60 Diamonds", "¥600" },
    };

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
            string[] product;
            if (catalogue.TryGetValue(sku, out product)) infos.Add(new GoogleSkuInfo { productId = sku, title = product[0], description = "", price = product[1] });
        }
        GoogleIABManager.QueryInventorySucceeded(new List<GooglePurchase>(owned.Values), infos);
    }

    public static void purchaseProduct(string sku)
    {
        if (!TestPurchaseSucceeds || !catalogue.ContainsKey(sku))
        {
            GoogleIABManager.PurchaseFailed("not paid");
            return;
        }
        var orderId = "test-order-" + (++orderCount);
        var json = "{\"orderId\":\"" + orderId + "\",\"productId\":\"" + sku + "\",\"purchaseState\":0,\"purchaseToken\":\"" + orderId + "\"}";
        var purchase = new GooglePurchase { productId = sku, orderId = orderId, originalJson = json, signature = Sign(json) };
        owned[sku] = purchase;
        GoogleIABManager.PurchaseSucceeded(purchase);
    }

    // The store's signature of a purchase: base64 HMAC-SHA256 of its JSON with the key only the store and the game's server hold (GAME_STORE_KEY; none with no key set).
    static string Sign(string json)
    {
        var key = Environment.GetEnvironmentVariable("GAME_STORE_KEY");
        if (string.IsNullOrEmpty(key)) return "";
        using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
        {
            return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(json)));
        }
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
