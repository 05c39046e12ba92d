/*
 * Holds the state of one pending two-factor challenge, stored in the 2FA cache region under
 * TwoFactorGuid. It keeps the intercepted request and its later response, the user and session it
 * belongs to, the plugin configuration id, the validation and initialization flags, and the
 * remaining retries.
 */
using cyravik.Contract.Dto;
using ServiceStack.Web;

namespace cyravik.Services.UserManagement
{
    public class TwoFactorCacheObject
    {
        public string TwoFactorGuid { get; set; }
        public string RequestGuid { get; set; }
        public string InternalGuid { get; set; }
        public IRequest BaseRequest { get; set; }
        public object RequestDto { get; set; }
        public object ResponseDto { get; set; }
        public bool Validated { get; set; }
        public bool Initialized { get; set; }
        public int ConfigurationId { get; set; }

        /// <summary>
        /// RetriesLeft, UserSession and UserObject can only be assigned from inside this assembly;
        /// the other properties are publicly settable.
        /// </summary>
        public int RetriesLeft { get; internal set; }
        public dtoUsersessions UserSession { get; internal set; }
        public string UiCulture { get; set; }
        public dtoObjectsBase UserObject { get; internal set; }
    }
}
