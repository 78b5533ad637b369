/*
 * Wraps Google Play billing. The static GooglePlay class handles store events, talks to the game
 * server, and runs purchase and consume requests one at a time through a queue. ProductList asks
 * the server for product ids and then queries the store inventory. The inventory result builds the
 * product list, records prices for GetPriceAtRestored, and sends any purchases the store still
 * holds to the server. A purchase job buys from the store; its receipt goes to the server, whose
 * reply enqueues a consume job. A finished consume reports the granted amounts. The outer static
 * methods only delegate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InAppPurchase
{
    public string productId;
    public string transactionId;
    public string originalJson;

    /// <summary>
    /// Copies the product id, the store order id and the raw JSON of a store purchase.
    /// </summary>
    public InAppPurchase(GooglePurchase purchase)
    {
        productId = purchase.productId;
        transactionId = purchase.orderId;
        originalJson = purchase.originalJson;
    }


    public class GooglePlay
    {
        /// <summary>
        /// These are single slots. A second ProductList call made before the first inventory event
        /// replaces the first caller's callbacks.
        /// </summary>
        private static Action<List<InAppProduct>> productListSuccessCallback;
        private static Action<string> productListFailureCallback;

        public static Action<InAppPurchase, int> productPurchaseSuccessCallback;
        public static Action<string> productPurchaseFailureCallback;

        /// <summary>
        /// Used for purchases that show up in the inventory, which the store still holds without a
        /// consume.
        /// </summary>
        private static Action<InAppPurchase, int, int> onRestoreSuccess;

        /// <summary>
        /// Guards the event subscriptions and GoogleIAB.init, so repeated Initialize calls neither
        /// add duplicate handlers nor init again. Only the restore callback is replaced each time.
        /// </summary>
        private static bool eventInitialized = false;

        /// <summary>
        /// Holds pending jobs. currentJob is the one whose store event is awaited, and its
        /// callbacks are the ones the event handlers call.
        /// </summary>
        private static Queue<GooglePlayJob> jobs = new Queue<GooglePlayJob>();
        private static GooglePlayJob currentJob;

        public static void Initialize(Action<InAppPurchase, int, int> onRestoreSuccess)
        {
            if (!eventInitialized)
            {
                GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
                GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
                GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
                GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
                GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
                GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
                GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
                GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

                GoogleIAB.init(NativeConfig.GooglePlay.publicKey);
                eventInitialized = true;
            }

            InAppPurchase.GooglePlay.onRestoreSuccess = onRestoreSuccess;
        }

        private static void billingSupportedEvent()
        {
            Debug.Log("billingSupportedEvent");
        }

        private static void billingNotSupportedEvent(string error)
        {
            Debug.Log("billingNotSupportedEvent: " + error);
        }

        public static void ProductList(
            Action<List<InAppProduct>> onSuccess = null,
            Action<string> onError = null,
            Action<ProductItem[]> onBeforeStoreConnection = null
        ){
            Debug.Log("Product List");

            productListSuccessCallback = onSuccess;
            productListFailureCallback = onError;

            WWWForm parameter = new WWWForm();
            // The server returns the ProductItem array for this platform, which the lambda below
            // turns into a store inventory query.
            parameter.AddField("platform", "google_play");

            Net.HTTP.GetAndParse<ProductItem[]>(
                InAppPurchase.basePath,
                parameter,
                (ProductItem[] models) =>
                {
                    List<string> productIds = new List<string>();
                    foreach (var product in models)
                    {
                        productIds.Add(product.product_id);
                    }

                    if (onBeforeStoreConnection != null)
                        onBeforeStoreConnection(models);

                    // The store answers through queryInventorySucceededEvent or
                    // queryInventoryFailedEvent, not through this lambda.
                    GoogleIAB.queryInventory(productIds.ToArray());
                    return true;
                }
            );
        }

        private static void queryInventorySucceededEvent(
            List<GooglePurchase> purchases,
            List<GoogleSkuInfo> skus
        ) {
            Debug.Log(string.Format(
                "queryInventorySucceededEvent. total purchases: {0}, total skus: {1}",
                purchases.Count, skus.Count
            ));

            // The list is rebuilt on every inventory result, so prices reflect only the latest
            // query.
            restoredInfoList.Clear();

            foreach (var sku in skus)
            {
                // Null entries are skipped here, but not in the product list loop below.
                if (sku == null) continue;
                restoredInfoList.Add(new RestoredInfo(sku.productId, sku.price));
            }

            List<InAppProduct> productList = new List<InAppProduct>();
            foreach (var skuInfo in skus)
            {
                productList.Add(new InAppProduct(skuInfo));
            }

            if (purchases.Count > 0)
            {
                foreach (GooglePurchase purchase in purchases)
                {
                    // Each held purchase takes the same server and consume path as a new buy, with
                    // the restore callback and no error or cancel callback.
                    sendPurchaseToServer(purchase, onRestoreSuccess);
                }
            }

            if (productListSuccessCallback != null)
                productListSuccessCallback(productList);

            // Both slots are emptied after success or failure, so the next inventory event does
            // not call this caller again.
            ClearProductListCallbacks();
        }

        private static void queryInventoryFailedEvent(string error)
        {
            Debug.Log("queryInventoryFailedEvent: " + error);

            if (productListFailureCallback != null)
                productListFailureCallback(error);

            ClearProductListCallbacks();
        }

        private static void ClearProductListCallbacks()
        {
            productListSuccessCallback = null;
            productListFailureCallback = null;
        }

        public static void PurchaseProduct(
            InAppProduct product,
            Action<InAppPurchase, int, int> onSuccess = null,
            Action<ZaldeTia.HTTP> onError = null,
            Action onCancel = null
        ) {
            Debug.Log(string.Format("Enqeue Purchase: {0}", product.productId));
            // Nothing is sent to the store here; DequeueJob issues GoogleIAB.purchaseProduct when
            // this job comes up.
            EnqueueJob(new GooglePlayJob(product, onSuccess, onError, onCancel));
        }

        private static void purchaseSucceededEvent(GooglePurchase purchase)
        {
            // This does not advance the queue; the next step is the consume job that the server
            // reply enqueues.
            Debug.Log(string.Format("purchaseSucceededEvent: {0}", purchase));

            // もしもの時のためにjobのコールバックも呼び出しておく
            sendPurchaseToServer(purchase, currentJob.onSuccess, currentJob.onError, currentJob.onCancel);
        }

        private static void sendPurchaseToServer(
            GooglePurchase purchase,
            Action<InAppPurchase, int, int> onSuccess = null,
            Action<ZaldeTia.HTTP> onError = null,
            Action onCancel = null
        ){
            WWWForm postParam = new WWWForm();
            postParam.AddField("platform", "google_play");
            postParam.AddField("receipt", purchase.originalJson);
            // The raw purchase JSON and its store signature are posted, and the ServerReceipt
            // reply supplies the amounts reported later.
            postParam.AddField("signature", purchase.signature);

            // Returns true without reporting when there is no response object. Otherwise it logs
            // the status, passes the response to onError and returns false.
            Func<ZaldeTia.HTTP, bool> errorCheck = (ZaldeTia.HTTP http) =>
            {
                if (http == null || http.response == null) return true;

                Debug.Log("IAP Error: " + http.response.StatusCode + " " + http.response.Message);

                if (onError != null)
                    onError(http);

                return false;
            };

            Net.HTTP.PostAndParse<ServerReceipt>(
                InAppPurchase.basePath + "/dispense.json",
                postParam,
                (ServerReceipt receipt) =>
                {
                    Debug.Log(string.Format("Enqueue purchase: {0}", purchase.productId));
                    // The consume job keeps the receipt, so consumePurchaseSucceededEvent can
                    // report receipt.amount and receipt.bonusAmount.
                    EnqueueJob(new GooglePlayJob(new InAppPurchase(purchase), receipt, onSuccess, onError, onCancel));
                    return true;
                },
                null,
                errorCheck
            );
        }

        private static void purchaseFailedEvent(string error)
        {
            Debug.Log("purchaseFailedEvent: " + error);

            // An error text containing "-1005:" calls onCancel, and onError(null) below still runs
            // in that case as well.
            if (error.Contains("-1005:") && currentJob.onCancel != null)
            {
                currentJob.onCancel();
            }

            if (currentJob.onError != null)
            {
                // A store failure has no HTTP object, so onError receives null.
                currentJob.onError(null);
            }

            DequeueJob();
        }

        private static void consumePurchaseSucceededEvent(GooglePurchase purchase)
        {
            Debug.Log("consumePurchaseSucceededEvent: " + purchase);

            if (currentJob.onSuccess != null)
            {
                // The amounts come from the server receipt, not from the store purchase.
                currentJob.onSuccess(new InAppPurchase(purchase), currentJob.receipt.amount, currentJob.receipt.bonusAmount);
            }

            DequeueJob();
        }

        private static void consumePurchaseFailedEvent(string error)
        {
            Debug.Log("consumePurchaseFailedEvent: " + error);

            if (currentJob.onError != null)
            {
                currentJob.onError(null);
            }

            DequeueJob();
        }

        private static void EnqueueJob(GooglePlayJob job)
        {
            jobs.Enqueue(job);
            Debug.Log(string.Format("Queue: {0} purchases and consumptions left", jobs.Count));

            // After enqueueing, a count of one means this job is the only one waiting, so it is
            // dispatched at once. With more waiting, it is left for a later DequeueJob call from a
            // finish handler.
            if (jobs.Count <= 1)
            {
                // このJobしか処理が残っていないなら
                DequeueJob();
            }
        }

        private static void DequeueJob()
        {
            // Cleared first so that currentJob is null whenever the queue is empty.
            currentJob = null;
            if (jobs.Count > 0)
            {
                currentJob = jobs.Dequeue();

                switch (currentJob.jobType)
                {
                    case GooglePlayJob.JobType.Purchase:
                        Debug.Log(string.Format("Dequeue Purchase: {0}", currentJob.product.productId));
                        GoogleIAB.purchaseProduct(currentJob.product.productId);
                        break;

                    case GooglePlayJob.JobType.Consume:
                        Debug.Log(string.Format("Dequeue Consumption: {0}", currentJob.purchase.productId));
                        GoogleIAB.consumeProduct(currentJob.purchase.productId);
                        break;

                    // Reached only for a jobType value outside the two enum members; it skips to
                    // the next job by calling itself.
                    default:
                        Debug.Log("Undefined job... moving to next job");
                        DequeueJob();
                        break;
                }
            }
            else
            {
                Debug.Log("No jobs left in queue");
            }
        }
    }

    public class GooglePlayJob
    {
        public enum JobType
        {
            Purchase,
            Consume
        }

        /// <summary>
        /// Each constructor sets this explicitly. Purchase jobs use product; Consume jobs use
        /// purchase and receipt.
        /// </summary>
        public JobType jobType = JobType.Purchase;
        public InAppProduct product;
        public InAppPurchase purchase;
        public ServerReceipt receipt;
        public Action<InAppPurchase, int, int> onSuccess;
        public Action<ZaldeTia.HTTP> onError;
        public Action onCancel;

        public GooglePlayJob(InAppProduct product, Action<InAppPurchase, int, int> onSuccess, Action<ZaldeTia.HTTP> onError, Action onCancel)
        {
            this.jobType = JobType.Purchase;
            this.product = product;
            this.onSuccess = onSuccess;
            this.onError = onError;
            this.onCancel = onCancel;
        }

        public GooglePlayJob(InAppPurchase purchase, ServerReceipt receipt, Action<InAppPurchase, int, int> onSuccess, Action<ZaldeTia.HTTP> onError, Action onCancel)
        {
            this.jobType = JobType.Consume;
            this.purchase = purchase;
            this.receipt = receipt;
            this.onSuccess = onSuccess;
            this.onError = onError;
            this.onCancel = onCancel;
        }
    }


    private class RestoredInfo
    {
        public string productId;
        public string price;

        public RestoredInfo(string productId, string price)
        {
            // string.Copy throws ArgumentNullException on null, so both values must be present.
            this.productId = string.Copy(productId);
            this.price = string.Copy(price);
        }
    }

    /// <summary>
    /// Server path for the product list; the receipt post appends "/dispense.json".
    /// </summary>
    public static string basePath = "/api/in_app_purchase";

    private static List<RestoredInfo> restoredInfoList = new List<RestoredInfo>();

    /// <summary>
    /// Store events reach the GooglePlay handlers only after this call has subscribed them.
    /// </summary>
    public static void Initialize(Action<InAppPurchase, int, int> onRestoreSuccess)
    {
        GooglePlay.Initialize(onRestoreSuccess);

        Debug.Log("Initialized InAppPurchase for Android");
    }

    public static void ProductList(
        Action<List<InAppProduct>> onSuccess = null,
        Action<string> onError = null,
        Action<ProductItem[]> onBeforeStoreConnection = null
    ) {
        InAppPurchase.GooglePlay.ProductList(onSuccess, onError, onBeforeStoreConnection);
    }

    public static void Purchase(
        InAppProduct product,
        Action<InAppPurchase, int, int> onSuccess = null,
        Action<ZaldeTia.HTTP> onError = null,
        Action onCancel = null
    ) {
        InAppPurchase.GooglePlay.PurchaseProduct(product, onSuccess, onError, onCancel);
    }

    public static string GetPriceAtRestored(string productId)
    {
        // Returns the text "0" whenever no price is known: no list, no matching product, or an
        // empty price.
        if (restoredInfoList == null) return "0";

        RestoredInfo info = restoredInfoList.Find((RestoredInfo i) => {
            return i.productId == productId;
        });

        if (info == null) return "0";

        if (string.IsNullOrEmpty(info.price)) return "0";

        return info.price;
    }

    /// <summary>
    /// The server's reply to a posted receipt. amount and bonusAmount are passed to the purchase
    /// success callback.
    /// </summary>
    public class ServerReceipt
    {
        public string productId;
        public int amount;
        public int bonusAmount;
        public int price;
    }
}
