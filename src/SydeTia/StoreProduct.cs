/*
 * Base product holding the identifier, title, description, price, currency code and consumable
 * flag in protected fields that subclass constructors fill. The getters return these fields
 * unchanged, and only GetPrice is virtual so subclasses can reformat it.
 */
namespace SydeTia
{
    //Product information  
    public class StoreProduct : IProduct
    {
        protected string _productIdentifier;
        protected string _title;
        protected string _description;
        protected string _price;
        protected string _currencyCode;
        protected bool _consumable;

        public string GetProductID() { return _productIdentifier; }
        public string GetTitle() { return _title; }
        public string GetDescription() { return _description; }
        public virtual string GetPrice() { return _price; }
        public string GetCurrencyCode() { return _currencyCode; }
        public bool GetConsumable() { return _consumable;}
       
    }
}
