/*
 * Turns a failed two-factor validation into an HTTP 401 reply whose body holds the two-factor
 * identifier. The constructor keeps the identifier and the localized text, which is read from
 * message, so a null message makes construction throw. ServiceStack uses StatusCode and
 * ToResponseStatus through IHasStatusCode and IResponseStatusConvertible.
 */
using cyravik.Contract.Common;
using ServiceStack;
using ServiceStack.Model;
using System.Collections.Generic;

namespace cyravik.Contract.Exceptions
{
    public class TwoFactorAuthenticationValidationException : dvBaseApplicationException, IResponseStatusConvertible, IHasStatusCode
    {
        private string _twoFactorIdentifier = null;
        private string _message = null;

        public TwoFactorAuthenticationValidationException(string userName, string twoFactorIdentifier, LocalizedServerMessage message) : base(userName, message)
        {
            _twoFactorIdentifier = twoFactorIdentifier;
            _message = message.LocalizedMessage;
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
                    // Clients branch on this fixed code; the outer ErrorCode is the class name.
                    // The inner Message is the stored localized text, and Meta holds the
                    // identifier under TwoFactorToken.
                    ErrorCode = "2FA_VALIDATION",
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
