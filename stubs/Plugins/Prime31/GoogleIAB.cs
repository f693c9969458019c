// Plugin stand-in (not Prime31's code): Google Play billing, answering unpaid. Billing is
// supported, the inventory owns nothing and no purchase succeeds; each answer comes a frame later
// through GoogleIABManager's events. Only a test may list a product (testAddProduct).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
    public class GooglePurchase
    {
        public string orderId;
        public string productId;
        public string signature;
    }

    public class GoogleSkuInfo
    {
        public string productId;
        public string price;
        public string priceCurrencyCode;
    }

    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        /// <summary>The message and Google's billing response code.</summary>
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void BillingSupported() { billingSupportedEvent?.Invoke(); }

        internal static void Inventory(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }

        internal static void Purchased(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }

        internal static void PurchaseFailed(string message, int response) { purchaseFailedEvent?.Invoke(message, response); }

        internal static void Consumed(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }

        internal static void ConsumeFailed(string message) { consumePurchaseFailedEvent?.Invoke(message); }
    }

    public static class GoogleIAB
    {
        const int ItemUnavailable = 4, ItemAlreadyOwned = 7;
        static readonly Dictionary<string, GoogleSkuInfo> s_store = new Dictionary<string, GoogleSkuInfo>();
        static readonly Dictionary<string, GooglePurchase> s_owned = new Dictionary<string, GooglePurchase>();
        static int s_orders;

        /// <summary>
        /// The publicKey is ignored and billingSupportedEvent always follows a frame later, while
        /// the plugin can raise billingNotSupportedEvent instead when Google Play billing is not
        /// available.
        /// </summary>
        public static void init(string publicKey)
        {
            Debug.Log("GoogleIAB.init (stand-in): billing supported, nothing is paid");
            NextFrame.Run(GoogleIABManager.BillingSupported);
        }

        /// <summary>The owned products among those asked, and the store's listing of those asked.</summary>
        public static void queryInventory(string[] skus)
        {
            // The answer comes from the two dictionaries here, not from Google Play, and
            // queryInventoryFailedEvent is never raised in this stub, unlike the plugin.
            List<GooglePurchase> owned = skus.Where(s_owned.ContainsKey).Select(s => s_owned[s]).ToList();
            List<GoogleSkuInfo> listed = skus.Where(s_store.ContainsKey).Select(s => s_store[s]).ToList();
            NextFrame.Run(() => GoogleIABManager.Inventory(owned, listed));
        }

        public static void purchaseProduct(string sku)
        {
            sku = sku ?? "";
            if (s_owned.ContainsKey(sku))
                NextFrame.Run(() => GoogleIABManager.PurchaseFailed("Unable to buy item (response: 7:Item Already Owned)", ItemAlreadyOwned));
            else if (!s_store.ContainsKey(sku))
                NextFrame.Run(() => GoogleIABManager.PurchaseFailed("Unable to buy item (response: 4:Item Unavailable): the billing stand-in takes no payment", ItemUnavailable));
            else
            {
                // The order id is numbered here and the signature left empty, while a real
                // purchase carries Google Play's order id and signature; no payment is taken.
                GooglePurchase purchase = new GooglePurchase { productId = sku, orderId = "GPA.STAND-IN-" + (++s_orders), signature = "" };
                s_owned[sku] = purchase;
                NextFrame.Run(() => GoogleIABManager.Purchased(purchase));
            }
        }

        public static void consumeProduct(string sku)
        {
            GooglePurchase purchase;
            if (s_owned.TryGetValue(sku, out purchase))
            {
                s_owned.Remove(sku);
                NextFrame.Run(() => GoogleIABManager.Consumed(purchase));
            }
            else NextFrame.Run(() => GoogleIABManager.ConsumeFailed("Item not owned: " + sku));
        }

        /// <summary>For tests only, never the player: lists a product in the store, so that buying it
        /// succeeds, and owns it already when asked.</summary>
        public static void testAddProduct(string sku, string price, string priceCurrencyCode, bool owned)
        {
            s_store[sku] = new GoogleSkuInfo { productId = sku, price = price, priceCurrencyCode = priceCurrencyCode };
            if (owned) s_owned[sku] = new GooglePurchase { productId = sku, orderId = "GPA.STAND-IN-" + (++s_orders), signature = "" };
        }

        /// <summary>For tests only: an empty store again.</summary>
        public static void testReset()
        {
            s_store.Clear();
            s_owned.Clear();
        }
    }
}
