/*
 * Defines the POST-only /setindexdirectory request, which sends a product folder name and a target
 * directory path with the session GUID. Its response holds only ResponseStatus.
 */
using ServiceStack;
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using ServiceStack.Text;
using cyravik.AdminContract.Interfaces;
using cyravik.AdminContract.Dto;
using cyravik.Contract.Dto;

namespace cyravik.AdminContract.Operations.Maintenance
{
    [Description("Set directory where the new full text repository will be created")]
    [Route("/setindexdirectory", "POST")]
    [DataContract]
    public class SetIndexDirectory : IRequiresAdminSession
    {
        [DataMember(Order = 11)]
        public string ProductFolderName { get; set; }

        /// <summary>
        /// A directory path passed as a plain string; this type performs no validation, so a null
        /// or empty value reaches the service as sent.
        /// </summary>
        [DataMember(Order = 12)]
        public string IndexDirectory { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class SetIndexDirectoryResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
