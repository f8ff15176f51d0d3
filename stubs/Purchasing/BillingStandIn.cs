// Stand-in for Unity IAP (the store behind UnityEngine.Purchasing): answers every purchase as declined unless a test's own call set SetPays(true); EngineHost.Reset sets it back to unpaid.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public static class BillingStandIn
    {
        static bool pays;
        static int transactions;
        // Bought and not yet confirmed (product id -> transaction id): delivered again at each initialization.
        static readonly Dictionary<string, string> unconfirmed = new Dictionary<string, string>();

        static BillingStandIn()
        {
            EngineHost.Resetting += () => { pays = false; transactions = 0; unconfirmed.Clear(); };
        }

        // For tests only: whether the store takes the payment for the purchases that follow.
        public static void SetPays(bool value) { pays = value; }

        internal static List<string> Unconfirmed() { return new List<string>(unconfirmed.Keys); }

        internal class Store : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;

            internal Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(string productId) { InitiatePurchase(products.WithID(productId)); }

            public void InitiatePurchase(Product product)
            {
                if (product == null)
                {
                    Debug.LogWarning("Trying to purchase null Product");
                    return;
                }
                SdkAnswers.Later(() =>
                {
                    if (unconfirmed.ContainsKey(product.definition.id))
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                    else if (!pays)
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    else
                    {
                        unconfirmed[product.definition.id] = "GPA.0000-" + (++transactions);
                        Deliver(product);
                    }
                });
            }

            // Hands a bought product to ProcessPurchase with its receipt; Complete confirms it at once.
            internal void Deliver(Product product)
            {
                string id = product.definition.id, transaction = unconfirmed[id];
                string json = JsonConvert.SerializeObject(new Dictionary<string, object> {
                    { "orderId", transaction }, { "productId", id }, { "purchaseState", 0 }, { "purchaseToken", transaction } });
                product.receipt = JsonConvert.SerializeObject(new Dictionary<string, string> {
                    { "Store", "GooglePlay" }, { "TransactionID", transaction },
                    { "Payload", JsonConvert.SerializeObject(new Dictionary<string, string> { { "json", json }, { "signature", "" } }) } });
                if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
                    unconfirmed.Remove(id);
            }

            public void ConfirmPendingPurchase(Product product)
            {
                if (product != null) unconfirmed.Remove(product.definition.id);
            }
        }
    }
}
