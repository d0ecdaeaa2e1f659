/*
 * Base transaction storing the product ID, receipt and transaction ID in protected fields that
 * subclass constructors set; all getters are virtual.
 */
namespace SydeTia
{
    //Transaction (link)
    public class StoreTransaction : ITransaction
    {
        protected string _productID;
        protected string _receipt;
        protected string _transactionID;

        public virtual string GetProductID() { return _productID; }
        public virtual string GetReceipt() { return _receipt; }
        public virtual string GetTransactionID() { return _transactionID; }
    }
}
