/*
 * Serializable pair of a product ID and whether it is consumable.
 */
namespace SydeTia
{
    [System.Serializable]
    public class IAPProductDefinition
    {
        public string ProductID;
        public bool Consumable;
    }
}
