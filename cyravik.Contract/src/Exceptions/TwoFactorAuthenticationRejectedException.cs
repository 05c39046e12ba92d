/*
 * Turns a rejected two-factor attempt into an HTTP 401 reply whose body carries the two-factor
 * identifier. The constructor stores the identifier and the localized text. ServiceStack then
 * reads StatusCode through IHasStatusCode and builds the error body from ToResponseStatus through
 * IResponseStatusConvertible.
 */
using cyravik.Contract.Common;
using ServiceStack;
using ServiceStack.Model;
using System.Collections.Generic;



namespace cyravik.Contract.Exceptions
{
    public class TwoFactorAuthenticationRejectedException : dvBaseApplicationException, IResponseStatusConvertible, IHasStatusCode
    {
        private string _twoFactorIdentifier = null;
        private string _message = null;
      
        public TwoFactorAuthenticationRejectedException(string userName, string twoFactorIdentifier, LocalizedServerMessage message) : base(userName, message)
        {
            _twoFactorIdentifier = twoFactorIdentifier;
            // LocalizedMessage is read here, so a null message makes construction throw.
            _message = message.LocalizedMessage;
        }

        public int StatusCode { get { return 401; }}

        public ResponseStatus ToResponseStatus()
        {
            return new ResponseStatus
            {
                ErrorCode = GetType().Name,
                Message = Message,
                Errors = new List<ResponseError>
            {
                new ResponseError
                {
                    // A fixed code that clients can branch on, while the outer ErrorCode is the
                    // class name. Meta exposes the stored identifier under the key TwoFactorToken.
                    ErrorCode = "2FA_REJECTED",
                    Message = _message,
                    Meta = new Dictionary<string, string>
                    {
                        { "TwoFactorToken", _twoFactorIdentifier }
                    }
                }
            }
            };
        }
    }
}
