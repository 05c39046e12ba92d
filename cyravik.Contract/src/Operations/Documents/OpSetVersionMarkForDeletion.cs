/*
 * Describes setting the delete flag on a single document version by id. The description limits
 * this to cases where another version stays undeleted. ForceLastVersionDelete, which is false
 * unless sent, is the request's switch for that case. The response carries only status.
 */
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.Documents
{
    [Description("Flags a single document version to be deleted. Can only be used if at least one version remains un-deleted.")]
    [Route("/setversiondeleteflag", Verbs = "POST")]
    [DataContract]
    public class SetVersionDeleteFlag : Contract.Interfaces.IRequiresDvSession
    {
        [DataMember(Order = 10)]
        public Int32 VersionId { get; set; }

        [DataMember(Order = 20)]
        public bool ForceLastVersionDelete { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class SetVersionDeleteFlagResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
