/*
 * Transaction whose constructor fills the base product ID, receipt and transaction ID; quantity,
 * downloads and state are extra public fields.
 */
namespace SydeTia
{
    public class AppleTransaction : StoreTransaction, ITransaction
    {
        public int quantity;
        public int downloads;
        public string transactionState;

        public AppleTransaction(string pid, string receipt, string tid)
        {
            this._productID = pid;
            this._receipt = receipt;
            this._transactionID = tid;
        }

        // Get/set methods defined in base class StoreTransaction
    }
}
