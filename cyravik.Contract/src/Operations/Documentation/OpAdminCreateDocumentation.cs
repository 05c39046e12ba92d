/*
 * Declares the request and response of an admin POST to /admin_createdocumentation. The request
 * carries only the session guid. The response returns a documentation object along with
 * ServiceStack's response status, and the status is serialized first because its Order is lower.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.Documentation
{
    [Description("Creates or modifies a system/tenant on the server")]
    [Route("/admin_createdocumentation", Verbs = "POST")]
    [DataContract]
    public class Admin_CreateDocumentation : IRequiresDvSession
    {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class Admin_CreateDocumentationResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public dtoObjectsBase DocumentationObject { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
