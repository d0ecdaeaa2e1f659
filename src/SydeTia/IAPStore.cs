using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DBEntities;

namespace SydeTia
{
    public static class IAPStore
    {
        public static BillingStrategy Strategy;
        private static StoreSettings _settings;
        public static bool IsInitialized = false;

        public static DataManager db;

        public static Action OnInitComplete;

        public static Action<ITransaction> OnPurchaseSuccess;
        
        public static Action<ITransaction> OnConsumeSuccess;

        public static Action<string> OnValidateSuccess;

        public static Action<string> OnValidateFailed;
        
        public static Action<string> OnPurchaseFailed;

        public static Action<string> OnPurchaseCancelled;
        
        public static Action<string> OnConsumeFailed;
       
        public static Action<string> OnRestoreFailed;
        
        public static Action<string> OnRestoreFinished;

        public static Action OnProductsReceived;

        static IAPStore()
        {
            if (!IsInitialized)
            {
                //Init Strategy and Settings
                _settings = Resources.Load("StoreSettings") as StoreSettings;
                #if UNITY_IOS || UNITY_ANDROID || UNITY_TVOS
                Strategy = new StrategyUnityIAP(_settings);
                #endif
                Strategy.OnInitSuccess += OnInitSuccess;
                Strategy.OnInitFailed += OnInitFailed;
                Strategy.OnRequestProductSuccess += ProductsReceived;
                Strategy.OnRequestProductFailed += ProductsReceivedFailed;
                Strategy.OnValidateFailed += ValidateFailed;
                Strategy.OnValidateSuccess += ValidateSuccess;
                Strategy.OnPurchaseSuccess += PurchaseSuccess;
                Strategy.OnPurchaseCancelled += PurchaseCancelled;
                Strategy.OnPurchaseFailed += PurchaseFailed;
                Strategy.OnPurchaseFailedMessage += PurchaseFailedMessage;
                Strategy.OnConsumeFailed += ConsumeFailed;
                Strategy.OnConsumeSuccess += ConsumeSuccess;
                Strategy.OnRestoreFinished += RestoreFinished;
                Strategy.OnRestoreFailed += RestoreFailed;

                db = DataManager.GetInstance();
            }
        }

        public static List<IProduct> Products { get { return Strategy.products; } }

        internal static IProduct GetProduct(string v)
        {
            if (Products == null)
            {
                return null;
            }
            foreach (var item in Products)
            {
                if (item.GetProductID() == v)
                {
                    return item;
                }   

            }
            // Swap over the product ID catch
            int prodCount = -1;
            foreach (var item in Products)
            {
                prodCount = Products.IndexOf(item);
                if (item.GetProductID() == v)
                {
                    return item;
                }
                if (_settings.AppleProducts != null && _settings.AppleProducts.Count() > prodCount && v == _settings.AppleProducts[prodCount].ProductID)
                {
                    return item;
                }
                if (_settings.GoogleProducts != null && _settings.GoogleProducts.Count() > prodCount && v == _settings.GoogleProducts[prodCount].ProductID)
                {
                    return item;
                }
            }
            return null;
        }

        public static bool Sandbox
        {
            get { return Strategy.Settings.AppleSandbox;}
            set
            {
                if (Strategy.Settings != null)
                    Strategy.Settings.AppleSandbox = value;
                _settings.AppleSandbox = value;
            }
        }

        public static void Init()
        {
            Debug.Log("INITIALIZING IAP");
            if (!IsInitialized)
            {
               Strategy.Init();
               IsInitialized = true;
            }
            else
            {
                OnInitSuccess();
            }
        }

        public static void RequestProductData()
        {
            Strategy.RequestProductData();
        }

        public static void OnInitSuccess()
        {
            Debug.Log("Store Init Success Retrieving product Info");
            IsInitialized = true;
            if (OnInitComplete != null)
            {
                OnInitComplete();
            }
        }

        public static void OnInitFailed()
        {
            Debug.Log("Store Init Failed");
        }

        public static void PurchaseProduct(string pid)
        {
            Strategy.PurchaseProduct(pid);
        }   

        public static void ProductsReceived(List<IProduct> products)
        {
            Debug.Log ("Products Received!");
            if (OnInitComplete != null) {
                OnInitComplete ();
            }
            if (OnProductsReceived != null) {
                OnProductsReceived ();
            }
        }
        public static void ProductsReceivedFailed(string message)
        {
            Debug.Log("Failed to receive products. " + message);
        }


        public static void ValidateFailed(string message)
        {
            Debug.Log("Failed to validate receipt " + message);
            if (OnValidateFailed != null)
            {
                OnValidateFailed(message);
            } 
			Helper.ShowText("Error", message);
        }

        public static void ValidateSuccess(string productID)
        {
            Debug.Log("Product:" + productID + " purchased..delivering upgrade");
            db.DeliverUpgrade(productID);
     
            if (OnValidateSuccess != null)
            {
                OnValidateSuccess(productID);
            } 
        }

        public static void ConsumeProduct(string productID)
        {
            Strategy.ConsumeProduct(productID);
        }

		public static void PurchaseSuccess(ITransaction transaction)
		{
			Debug.Log(("Success:  Purchased Product: " + transaction.GetProductID()));

			if (OnPurchaseSuccess != null)
			{
				OnPurchaseSuccess(transaction);
			}

		}

        public static void PurchaseCancelled()
        {
            Debug.Log("Purchase Cancelled");
            if (OnPurchaseCancelled != null)
            {
                OnPurchaseCancelled("Purchase was cancelled by user.");
            }
        }

        public static void PurchaseFailed()
        {
            Debug.Log("Purchase Failed");
            if (OnPurchaseFailed != null)
            {
                OnPurchaseFailed("Failed to complete purchase.");
            }

        }

        public static void PurchaseFailedMessage(string msg)
        {
            Debug.Log("Purchase Failed - custom");
            if (OnPurchaseFailed != null)
            {
                OnPurchaseFailed(msg);
            }
        }

        public static void ConsumeFailed()
        {
            Debug.Log("Consume Failed");
            if(OnConsumeFailed != null)
            {
                OnConsumeFailed("Failed to consume purchase.");
            } 
        }       

        public static void ConsumeSuccess(ITransaction t)
        {
            if (OnConsumeSuccess != null)
            {
                OnConsumeSuccess(t);
            }
        }

        public static void RestoreFinished()
        {
            Debug.Log("Restore Finished");
            if(OnRestoreFinished != null)
            {
                OnRestoreFinished("Finished restoring purchases.");
            }
        }

        public static void RestoreFailed()
        {
            Debug.Log("Restore Failed");
            if(OnRestoreFinished != null)
            {
                OnRestoreFinished("Failed to restore purchases.");
            }
        }

        public static bool IsProductConsumable(string productID)
        {
            IAPProductDefinition[] definitions = Strategy.GetDefinitions();
            IAPProductDefinition p = definitions.Where(x => x.ProductID == productID).FirstOrDefault();

            if (p == null)
                return false;

            return p.Consumable;
        }

		internal static void ApplySaved(List<IOSTransaction> transactions)
		{
			foreach (var tr in transactions) {
				Debug.Log ("Getting to applying saved transactions...");
				var result = ((StrategyUnityIAP)Strategy).GetPurchaseStatus (tr.type, tr.Receipt, tr.TransactionID, UnityEngine.Purchasing.ProductType.NonConsumable);
				Debug.Log (result);
				if(result == UnityEngine.Purchasing.PurchaseProcessingResult.Complete)
				{
					db.DeliverUpgrade (tr.type);
				}
			}
		}
    }
}
