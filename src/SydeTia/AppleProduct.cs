/*
 * Adds store display details to a StoreProduct. The constructor fills the base fields, and
 * GetPrice prefixes the currency symbol, so "$" and "0.99" give "$0.99". If the symbol is unset,
 * the bare price is returned.
 */
using System.Collections.Generic;

namespace SydeTia
{
	/// <summary>
	/// Product returned to app when IAP initializes and requests product info
	/// </summary>
	public class AppleProduct : StoreProduct
	{
		public string currencySymbol;
		public string formattedPrice;
		public string countryCode;

		public string downloadContentVersion;
		public List<long> downloadContentLengths = new List<long>();
		public bool downloadable;

		public AppleProduct(string pid, string title, string desc, string price, string code)
		{
			this._productIdentifier = pid;
			this._title = title;
			this._description = desc;
			this._price = price;
			this._currencyCode = code;
		}

		public override string GetPrice()
		{
			return currencySymbol + _price;
		}
	}
}
