/*
 * Turns a needed second factor into an HTTP 401 reply whose body carries two identifiers, one for
 * the request and one for the two-factor step. ServiceStack reads StatusCode through
 * IHasStatusCode and builds the error body from ToResponseStatus through
 * IResponseStatusConvertible.
 */
using cyravik.Contract.Common;
using ServiceStack;
using ServiceStack.Model;
using System.Collections.Generic;

namespace cyravik.Contract.Exceptions
{
    public class TwoFactorAuthenticationRequiredException : dvBaseApplicationException, IResponseStatusConvertible, IHasStatusCode
    {
        private string _twoFactorIdentifier = null;
        private string _requestIdentifier = null;

        public TwoFactorAuthenticationRequiredException(string userName, string requestIdentifier, string twoFactorIdentifier, LocalizedServerMessage message) : base(userName, message)
        {
            _twoFactorIdentifier = twoFactorIdentifier;
            _requestIdentifier = requestIdentifier;
        }

        public int StatusCode { get { return 401; } }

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
                    // Unlike the rejected and validation variants, the inner Message here is
                    // Exception.Message. Meta carries both RequestToken and TwoFactorToken, and
                    // either value is null if the caller passed null.
                    ErrorCode = "2FA_REQUIRED",
                    Message = Message,
                    Meta = new Dictionary<string, string>
                    {
                        { "RequestToken", _requestIdentifier },
                        { "TwoFactorToken", _twoFactorIdentifier }
                    }
                }
            }
            };
        }
    }
}
