using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

namespace SydeTia
{
    /// <summary>
    /// Store backend over the engine's store (Unity IAP). The products are the settings' definitions.
    /// A purchase is reported (a non-consumable's receipt saved), then validated by its receipt; only
    /// a valid receipt delivers the product, and a consumable is consumed straight after.
    /// </summary>
    public class StrategyUnityIAP : BillingStrategy
    {
        private class UnityIAPTransaction : StoreTransaction
        {
            public UnityIAPTransaction(Product p)
            {
                this._productID = p.id;
                this._receipt = p.receipt;
                this._transactionID = p.transactionID;
            }
        }

        private HashSet<string> consumed = new HashSet<string>();

        //CTOR
        public StrategyUnityIAP(StoreSettings settings)
        {
            Settings = settings;
        }

        //SURFACE FUNCTIONS
        public override void Init()
        {
            Debug.Log("Initializing Unity IAP Strategy.");
            products = GetDefinitions().Select(d => (IProduct)new IAPProduct(d.ProductID, d.ProductID, string.Empty, string.Empty, d.Consumable)).ToList();
            // With no products to sell the store cannot start.
            if (products.Count == 0)
            {
                if (OnInitFailed != null)
                    OnInitFailed();
                return;
            }
            if (OnInitSuccess != null)
                OnInitSuccess();
        }

        public override void RequestProductData()
        {
            if (OnRequestProductSuccess != null)
                OnRequestProductSuccess(products);
        }

        public override void ValidatePurchase(ITransaction t)
        {
            Debug.Log("ValidatePurchase " + t.GetProductID());
            if (GetPurchaseStatus(t.GetProductID(), t.GetReceipt(), t.GetTransactionID(), TypeOf(t.GetProductID())) != PurchaseProcessingResult.Complete)
            {
                if (OnValidateFailed != null)
                    OnValidateFailed("Receipt could not be validated for " + t.GetProductID());
                return;
            }
            if (OnValidateSuccess != null)
                OnValidateSuccess(t.GetProductID());
            if (TypeOf(t.GetProductID()) == ProductType.Consumable)
                ConsumeProduct(t.GetTransactionID());
        }

        public override void PurchaseProduct(string sku)
        {
            Debug.Log("Purchase " + sku);
            if (!GetDefinitions().Any(d => d.ProductID == sku))
            {
                if (OnPurchaseFailedMessage != null)
                    OnPurchaseFailedMessage("Product " + sku + " is not available.");
                return;
            }
            Product bought = Store.Purchase(sku, TypeOf(sku));
            if (bought == null)
            {
                if (OnPurchaseFailed != null)
                    OnPurchaseFailed();
                return;
            }
            Deliver(bought);
        }

        /// <summary>
        /// Takes a transaction ID or a product ID, and consumes that transaction once.
        /// </summary>
        public override void ConsumeProduct(string sku)
        {
            Debug.Log("Consume " + sku);
            ITransaction t = transactions.FirstOrDefault(x => !consumed.Contains(x.GetTransactionID()) && (x.GetTransactionID() == sku || x.GetProductID() == sku));
            if (t == null)
            {
                if (OnConsumeFailed != null)
                    OnConsumeFailed();
                return;
            }
            consumed.Add(t.GetTransactionID());
            if (OnConsumeSuccess != null)
                OnConsumeSuccess(t);
        }

        /// <summary>
        /// Reports and validates each owned product not yet seen in this run, then finishes.
        /// </summary>
        public override void RestoreTransactions()
        {
            Debug.Log("RestoreTransactions");
            foreach (Product p in Store.Owned())
            {
                if (!transactions.Any(x => x.GetTransactionID() == p.transactionID))
                    Deliver(p);
            }
            if (OnRestoreFinished != null)
                OnRestoreFinished();
        }

        public override IAPProductDefinition[] GetDefinitions()
        {
            if (Settings == null || Settings.Products == null)
                return new IAPProductDefinition[0];
            return Settings.Products;
        }

        /// <summary>
        /// Complete when the store accepts the receipt for this product, transaction and type;
        /// Pending otherwise, so nothing is delivered.
        /// </summary>
        public PurchaseProcessingResult GetPurchaseStatus(string productId, string receipt, string transactionId, ProductType type)
        {
            if (Store.CheckReceipt(productId, receipt, transactionId, type))
                return PurchaseProcessingResult.Complete;
            return PurchaseProcessingResult.Pending;
        }

        private void Deliver(Product p)
        {
            ITransaction t = new UnityIAPTransaction(p);
            transactions.Add(t);
            // A non-consumable's receipt is kept (re-applied at character creation, sent by the account link).
            if (p.type == ProductType.NonConsumable)
                ((DataManagerMobile)DataManager.GetInstance()).AddTransaction(new DBEntities.IOSTransaction { type = p.id, Receipt = p.receipt, TransactionID = p.transactionID });
            if (OnPurchaseSuccess != null)
                OnPurchaseSuccess(t);
            ValidatePurchase(t);
        }

        private ProductType TypeOf(string productId)
        {
            return GetDefinitions().Any(d => d.ProductID == productId && d.Consumable) ? ProductType.Consumable : ProductType.NonConsumable;
        }
    }
}
