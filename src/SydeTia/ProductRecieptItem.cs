/*
 * Holds one product's name, receipt and transaction ID, each defaulting to an empty string.
 */
namespace SydeTia
{
    public class ProductRecieptItem
    {
        public string productName = string.Empty;
        public string Receipt = string.Empty;
        public string TransactionID = string.Empty;
    }
}
