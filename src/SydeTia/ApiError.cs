/*
 * Carries an API error as its ApiErrorCode's integer value plus a message.
 */
namespace SydeTia
{
    public class ApiError
    {
        public int Code;
        public string Message = string.Empty;

        public ApiError(ApiErrorCode code, string str)
        {
            this.Code = (int)code;
            this.Message = str;
        }
    }
}
