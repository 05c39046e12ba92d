/*
 * Defines the POST-only /userlogin request, which sends a user name, password and UI culture
 * without any session GUID. Its response returns a dtoUserSession with ResponseStatus.
 */
using ServiceStack;
using System.Runtime.Serialization;
using cyravik.AdminContract.Dto;
using System.ComponentModel;

namespace cyravik.AdminContract.Operations.UserManagement
{
    /// <summary>
    /// Used to create a new user (=admin) session (Login).
    /// </summary>
    [Description("Creates a new user (=admin) session")]
    [Route("/userlogin", "POST")]
    [DataContract]
    public class UserLogin
    {
        [DataMember(Order = 11)]
        public string UserName { get; set; }

        [DataMember(Order = 12)]
        public string UserPassword { get; set; }

        /// <summary>
        /// Order 17 leaves 13 to 16 unused; ChangePassword likewise places its UiCulture at 17,
        /// after its own credential members.
        /// </summary>
        [DataMember(Order = 17)]
        public string UiCulture { get; set; }
    }

    /// <summary>
    /// Response object for UserLogin
    /// </summary>
    [DataContract]
    public class UserLoginResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public dtoUserSession UserSession { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
