/*
 * Product whose constructor sets every base field except the currency code, which stays null.
 */
namespace SydeTia
{
    public class IAPProduct : StoreProduct
    {
        public IAPProduct(string productid, string title, string description, string price, bool consumable)
        {
            this._consumable = consumable;
            this._description = description;
            this._price = price;
            this._productIdentifier = productid;
            this._title = title;
        }
    }
}
