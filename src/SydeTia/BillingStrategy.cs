/*
 * Defines the operations a store backend implements. Callers assign the Action fields and then
 * call the abstract operations. Each implementation reports outcomes by invoking those callbacks
 * instead of returning values. Settings, products and transactions hold the shared store data.
 */
using System;
using System.Collections.Generic;

namespace SydeTia
{
    public abstract class BillingStrategy
    {
        //CALLBACKS
        public Action OnInitSuccess;
        public Action OnInitFailed;
        public Action<List<IProduct>> OnRequestProductSuccess;
        public Action<string> OnRequestProductFailed;
        public Action<string> OnValidateFailed;
        public Action<string> OnValidateSuccess;
        public Action<ITransaction> OnPurchaseSuccess;
        public Action OnPurchaseCancelled;
        public Action OnPurchaseFailed;
        public Action<string> OnPurchaseFailedMessage;
        public Action OnConsumeFailed;
        public Action<ITransaction> OnConsumeSuccess;
        public Action OnRestoreFinished;
        public Action OnRestoreFailed;

        //SURFACE FUNCTIONS
        public abstract void Init();
        public abstract void RequestProductData();
        public abstract void ValidatePurchase(ITransaction t);
        public abstract void PurchaseProduct(string sku);
        public abstract void ConsumeProduct(string sku);
        public abstract void RestoreTransactions();

        /// <summary>
        /// These are the product definitions the backend offers; StrategyTest returns its
        /// Settings.Products here.
        /// </summary>
        public abstract IAPProductDefinition[] GetDefinitions();

        //DATA
        public StoreSettings Settings;
        /// <summary>
        /// The lists start empty rather than null, so callers can enumerate them before any request
        /// completes.
        /// </summary>
        public List<IProduct> products = new List<IProduct>();
        public List<ITransaction> transactions = new List<ITransaction>();
    }
}
