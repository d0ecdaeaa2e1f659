/*
 * Simulates a store backend by reporting success immediately and synchronously from each call.
 * Handlers must be assigned before calling, because they run inside the call itself. The settings
 * passed to the constructor supply GetDefinitions.
 */
using System.Collections.Generic;
using UnityEngine;
namespace SydeTia
{
    public class StrategyTest : BillingStrategy
    {
        //CTOR
        public StrategyTest(StoreSettings settings)
        {
            Settings = settings;
        }

        //SURFACE FUNCTIONS
        public override void Init()
        {
            Debug.Log("Initializing Test Strategy.");

            if (OnInitSuccess != null)
            {
                Debug.Log("Calling Init Success.");
                OnInitSuccess();
            }
        }

        public override void RequestProductData()
        {
            Debug.Log("RequestProductData!");
            if (OnRequestProductSuccess != null)
            {
                // Reports a single TestProduct as the whole catalogue.
                OnRequestProductSuccess(new List<IProduct> { new TestProduct() });
            }
        }

        public override void ValidatePurchase(ITransaction t)
        {
            Debug.Log("ValidatePurchase " + t.GetProductID());
            if (OnValidateSuccess != null)
            {
                OnValidateSuccess("Validated Purchasse " + t.GetProductID());
            }
            // After validation is reported, consumable products are consumed right away, which
            // fires OnConsumeSuccess.
            if (IAPStore.IsProductConsumable(t.GetProductID()))
            {
                ConsumeProduct(t.GetTransactionID());
            }
        }

        public override void PurchaseProduct(string sku)
        {
            Debug.Log("Purchase " + sku);
            if (OnPurchaseSuccess != null)
            {
                if (OnPurchaseSuccess != null)
                {
                    // One purchase fires both purchase success and consume success, each with its
                    // own new TestTransaction, so the two handlers receive different objects.
                    OnPurchaseSuccess(new TestTransaction());
                    OnConsumeSuccess(new TestTransaction());
                }
            }
        }

        public override void ConsumeProduct(string sku)
        {
            Debug.Log("Consume " + sku);
            OnConsumeSuccess(new TestTransaction());
        }
        public override void RestoreTransactions()
        {
            // Only logs; no restore callback is invoked.
            Debug.Log("RestoreTransactions");
        }
        public override IAPProductDefinition[] GetDefinitions()
        {
            return this.Settings.Products;
        }
    }
}
