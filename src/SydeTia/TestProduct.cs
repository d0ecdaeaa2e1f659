/*
 * Fixed sample product with a constant ID, title, description, price and currency code; it is
 * non-consumable by default.
 */
namespace SydeTia
{
    public class TestProduct : StoreProduct
    {
        public TestProduct()
        {
            this._productIdentifier = "com.brabedor.aq3d.testpurchase";
            this._title = "Test Purchase";
            this._description = "Testing the purchases";
            this._price = "$1.00";
            this._currencyCode = "EN_US";
        }
    }
}
