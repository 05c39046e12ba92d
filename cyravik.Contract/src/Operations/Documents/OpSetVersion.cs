/*
 * Describes storing a new version record on an existing object. The request carries the original
 * filename, a comment, external metadata, a version number and check-in and append flags. The
 * response carries no file data, only DocUploadGuid as a string next to the status.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.Documents
{
    [Description("Stores a new document version record to an existing object")]
    [Route("/setversion", Verbs = "POST")]
    [DataContract]
    public class SetVersion : IRequiresDvSession
    {
        [DataMember(Order = 10)]
        public Int32 ObjectId { get; set; }

        /// <summary>
        /// bool members default to false, so a client that omits CheckIn or AppendToPrevious sends
        /// false.
        /// </summary>
        [DataMember(Order = 11)]
        public bool CheckIn { get; set; }

        [DataMember(Order = 12)]
        public string VersionOriginalFilename { get; set; }

        [DataMember(Order = 13)]
        public string VersionComment { get; set; }

        [DataMember(Order = 14)]
        public string VersionExternalMetadata { get; set; }

        [DataMember(Order = 15)]
        public dvVersionNumber VersionNumber { get; set; }

        /// <summary>
        /// Order 20 leaves a gap after the version fields, which use 10 to 15.
        /// </summary>
        [DataMember(Order = 20)]
        public bool AppendToPrevious { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class SetVersionResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)]
        public string DocUploadGuid { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
