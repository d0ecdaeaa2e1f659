/*
 * ScriptableObject asset holding the store key, the sandbox and auto-consume flags, and the
 * product definitions, with optional per-platform overrides. Each Skus or IDs property projects
 * its array into a fresh array of IDs on every read. Because the projection uses Select, it throws
 * ArgumentNullException if the underlying array is null.
 */
using System;
using System.Linq;
using UnityEngine;

namespace SydeTia
{
    //This object is used to specify the keys and ids for each store.
    [System.Serializable]
    public class StoreSettings : ScriptableObject
    {
        [Header("API Keys")]
        public string GoogleKey;
        public bool AppleSandbox;
        public bool AutoConsume;

        [Header("Products")]
        public IAPProductDefinition[] Products;

        [Header("Override Products if different per platform")]
        public IAPProductDefinition[] GoogleProducts;
        public IAPProductDefinition[] AppleProducts;
        public SteamProductDefinitions[] SteamProducts;

        public string[] ProductSkus
        {
           get { return Products.Select(x => x.ProductID).ToArray();}
        }

        public string[] GoogleSkus
        {
           get { return GoogleProducts.Select(x => x.ProductID).ToArray(); }
        }

        public string[] AppleSkus
        {
          get { return AppleProducts.Select(x => x.ProductID).ToArray();}
        }

        public long[] SteamIDs
        {
            get {return SteamProducts.Select(x => x.SteamID).ToArray();}
        }
    }
}
