/*
 * Serializable entry holding a product ID, a numeric SteamID and a consumable flag.
 */
using System;

namespace SydeTia
{
    [Serializable]
    public class SteamProductDefinitions
    {
        public string ProductID;
        public long SteamID;
        public bool Consumable;
    }
}
