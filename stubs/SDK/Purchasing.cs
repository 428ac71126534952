// Stand-in for Unity IAP (UnityEngine.Purchasing): no store is reached. Every purchase fails as
// unpaid; only a test's own call to MarkPaid lets one product through.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public class Product
    {
        public string id { get; internal set; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public static class UnityPurchasing
    {
        private static readonly HashSet<string> paid = new HashSet<string>();

        public static void Initialize(IStoreListener listener)
        {
            listener.OnInitialized(new Store(listener));
        }

        /// <summary>For a test only: the store takes payment for this product once.</summary>
        public static void MarkPaid(string productId) => paid.Add(productId);

        internal static void ResetStandIn() => paid.Clear();

        private class Store : IStoreController
        {
            private readonly IStoreListener listener;

            public Store(IStoreListener listener)
            {
                this.listener = listener;
            }

            public void InitiatePurchase(string productId)
            {
                var product = new Product { id = productId };
                if (paid.Remove(productId))
                {
                    // The value ProcessPurchase returns is dropped, so Pending changes nothing
                    // here, while Unity IAP keeps a Pending purchase and delivers it again later.
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                }
                else
                {
                    Debug.Log("[store] " + productId + ": not paid");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            }
        }
    }
}
