// Stand-in for Unity IAP (UnityEngine.Purchasing): the device store that the game's StrategyUnityIAP buys through.
// The account does not pay, so every purchase fails, unless a test's own call sets Store.Pays. Receipt checks
// refuse every receipt but one this store issued itself for a paid purchase.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }

    public enum PurchaseProcessingResult { Complete, Pending }

    /// <summary>A purchase the store made: the product, its receipt and its transaction id.</summary>
    public partial class Product
    {
        public string id;
        public ProductType type;
        public string receipt;
        public string transactionID;
    }

    public static partial class Store
    {
        /// <summary>Whether the account pays. Only tests set it; while it is false every purchase fails.</summary>
        public static bool Pays;

        private static readonly List<Product> purchases = new List<Product>();

        /// <summary>Buys one product: null when the account does not pay, else the purchase with a new receipt.</summary>
        public static Product Purchase(string productId, ProductType type)
        {
            if (!Pays || string.IsNullOrEmpty(productId))
                return null;
            Product p = new Product();
            p.id = productId;
            p.type = type;
            p.transactionID = Guid.NewGuid().ToString("N");
            p.receipt = "receipt:" + productId + ":" + p.transactionID + ":" + Guid.NewGuid().ToString("N");
            purchases.Add(p);
            return p;
        }

        /// <summary>True only for a receipt this store issued for that product, transaction and product type.</summary>
        public static bool CheckReceipt(string productId, string receipt, string transactionId, ProductType type)
        {
            return purchases.Exists(p => p.id == productId && p.receipt == receipt && p.transactionID == transactionId && p.type == type);
        }

        /// <summary>The non-consumable purchases the account owns (what a restore gives back).</summary>
        public static List<Product> Owned()
        {
            return purchases.FindAll(p => p.type == ProductType.NonConsumable);
        }
    }
}
