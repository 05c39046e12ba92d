/*
 * Describes resetting a user's password by numeric user id. Unlike ChangePassword, it needs no old
 * password, only the caller's SessionGuid, and the response returns status only, with no password.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.UserManagement
{
    [Description("Resets a user's password to the default value")]
    [Route("/resetuserpassword", Verbs = "POST")]
    [DataContract]
    public class ResetUserPassword : IRequiresDvSession
    {
        [DataMember(Order = 10)]
        public Int32 UserId { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class ResetUserPasswordResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
