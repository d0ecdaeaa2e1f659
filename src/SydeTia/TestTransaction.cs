/*
 * Fixed sample transaction using the sample product's ID, with a constant receipt and transaction
 * ID.
 */
namespace SydeTia
{
    public class TestTransaction : StoreTransaction
    {
        public TestTransaction()
        {
            this._productID = "com.brabedor.aq3d.testpurchase";
            this._receipt = "This is a test receipt";
            this._transactionID = "123";
        }
    }
}
