/*
 * Defines the POST-only /transferoldindex request, carrying a product folder name, an index
 * repository path and the session GUID. Its response returns only ResponseStatus.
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
    [Description("Returns information about the current database")]
    [Route("/transferoldindex", "POST")]
    [DataContract]
    public class TransferOldIndex : IRequiresAdminSession
    {
        [DataMember(Order = 11)]
        public string ProductFolderName { get; set; }

        /// <summary>
        /// Sits at Order 12, the same slot SetIndexDirectory uses for its directory; as an
        /// unvalidated string, a null or empty value passes through.
        /// </summary>
        [DataMember(Order = 12)]
        public string IndexRepositoryPath { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class TransferOldIndexResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
