/*
 * Holds the result of a store API call: HTTP status, product lists, message and any error.
 */
using System.Collections.Generic;
using System.Net;

namespace SydeTia
{
    public class APIResponse
    {
        public HttpStatusCode ResponseStatus;
        public List<string> Products = new List<string>();
        public List<ProductRecieptItem> PRL = new List<ProductRecieptItem>();
        public string Message;
        public ApiError Error;
    }
}
