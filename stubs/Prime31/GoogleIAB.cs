// Stand-in for the Prime31 Google in-app billing plugin. No store can be reached: billing is supported, the
// inventory holds no purchase, and every purchase fails (the order is cancelled). `answer` is where a test alone
// may plug in a store's answer to a purchase.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public class GooglePurchase
    {
        public enum GooglePurchaseState { Purchased, Canceled, Refunded }
        public string packageName, orderId, productId, developerPayload, type, signature, originalJson;
        public long purchaseTime;
        public GooglePurchaseState purchaseState;
        public override string ToString() => "<GooglePurchase> productId: " + productId + ", state: " + purchaseState;
    }

    public class GoogleSkuInfo
    {
        public string title, price, type, description, productId, priceCurrencyCode;
        public long priceAmountMicros;
    }

    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void BillingSupported() => billingSupportedEvent?.Invoke();
        internal static void Inventory() => queryInventorySucceededEvent?.Invoke(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
        internal static void Purchased(GooglePurchase p) => purchaseSucceededEvent?.Invoke(p);
        internal static void PurchaseFailed(string error, int response) => purchaseFailedEvent?.Invoke(error, response);
        internal static void ConsumeFailed(string error) => consumePurchaseFailedEvent?.Invoke(error);

        /// Drops every listener (a fresh engine).
        public static void Reset()
        {
            billingSupportedEvent = null; billingNotSupportedEvent = null; queryInventorySucceededEvent = null; queryInventoryFailedEvent = null;
            purchaseCompleteAwaitingVerificationEvent = null; purchaseSucceededEvent = null; purchaseFailedEvent = null;
            consumePurchaseSucceededEvent = null; consumePurchaseFailedEvent = null;
        }
    }

    public static class GoogleIAB
    {
        /// A store's answer to a purchase of a product id; none here, so every purchase fails.
        public static Func<string, GooglePurchase> answer;
        /// The product ids asked for, in order.
        public static readonly List<string> purchaseRequests = new List<string>();

        public static void init(string publicKey) => GoogleIABManager.BillingSupported();
        public static void queryInventory(string[] skus) => GoogleIABManager.Inventory();
        public static void purchaseProduct(string sku) => purchaseProduct(sku, "");
        public static void purchaseProduct(string sku, string developerPayload)
        {
            purchaseRequests.Add(sku);
            GooglePurchase p = answer?.Invoke(sku);
            if (p != null) GoogleIABManager.Purchased(p);
            else GoogleIABManager.PurchaseFailed("User canceled", 1);
        }
        public static void consumeProduct(string sku) => GoogleIABManager.ConsumeFailed("Item not owned: " + sku);
        public static void enableLogging(bool on) { }
        public static void unbindService() { }
    }
}
