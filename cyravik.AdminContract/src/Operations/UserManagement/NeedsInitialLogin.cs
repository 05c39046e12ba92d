/*
 * Defines a member-less request at /needsinitiallogin for POST or GET, which does not implement
 * IRequiresAdminSession and carries no session GUID. Its response returns a single boolean Result.
 */
using ServiceStack;
using cyravik.AdminContract.Interfaces;
using System.Runtime.Serialization;
using System.ComponentModel;
using cyravik.AdminContract.Dto;

namespace cyravik.AdminContract.Operations.UserManagement
{
    [Description("Determines if the system needs an initial login (change password for Administrator user)")]
    [Route("/needsinitiallogin", "POST,GET")]
    [DataContract]
    public class NeedsInitialLogin
    {
    }

    [DataContract]
    public class NeedsInitialLoginResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public bool Result { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
