using ServiceStack;
using System.Runtime.Serialization;
using cyravik.AdminContract.Dto;
using System.ComponentModel;

namespace cyravik.AdminContract.Operations.UserManagement
{
    /// <summary>
    /// Used to change the password of an internaluser.
    /// On succesfull change, a new session will be estabilished.
    /// </summary>
    [Description("Changes the password of an internal user. After a successful change, a new session is established.")]
    [Route("/changepassword", "POST")]
    [DataContract]
    public class ChangePassword
    {
        /// <summary>
        /// There is no session here; the old password authenticates the caller instead.
        /// </summary>
        [DataMember(Order = 11)]
        public string UserName { get; set; }

        [DataMember(Order = 12)]
        public string OldUserPassword { get; set; }

        [DataMember(Order = 13)]
        public string NewUserPassword { get; set; }

        /// <summary>
        /// Order 17 matches UserLogin.UiCulture, so both requests carry the culture in the same
        /// slot.
        /// </summary>
        [DataMember(Order = 17)]
        public string UiCulture { get; set; }
    }

    /// <summary>
    /// Response object for ChangePassword
    /// </summary>
    [DataContract]
    public class ChangePasswordResponse : IHasResponseStatus
    {
        /// <summary>
        /// A new session is returned after a successful change, and the client should replace any
        /// session it already holds.
        /// </summary>
        [DataMember(Order = 10)]
        public dtoUserSession UserSession { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
