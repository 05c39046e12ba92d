/*
 * Saves ACL entries through POST to /setacls. The request sends the session and a dtoAclsecurity
 * list, and the response returns dtoAclsecurity entries with ResponseStatus, the type GetAcls also
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using cyravik.Contract.Dto;
using ServiceStack;
using System.ComponentModel;
using cyravik.Contract.Interfaces;

namespace cyravik.Contract.Operations.SecurityFunctions
{
    //
    // OPERATION: Save or modify ACLs
    //

    [DataContract]
    [Description("Saves the submitted ACL entries")]
    [Route("/setacls", "POST")]
    public class SetAcls : IRequiresDvSession
    {
        // REQUIRED PARAMETERS
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        // ACLs to be created/modified
        [DataMember(Order = 10)]
        public List<dtoAclsecurity> AclList { get; set; }
    }

    [DataContract]
    public class SetAclsResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        /// <summary>
        /// This is declared as IList, while the request uses List, so callers should not rely on
        /// the concrete list type.
        /// </summary>
        [DataMember(Order = 10)]
        public IList<dtoAclsecurity> AclList { get; set; }
    }
}
