/*
 * Defines the POST or GET /getdatabaseinformation request, keyed by a product folder name and the
 * session GUID. The response bundles a dtoDatabaseinformation object, a ProductConnection string,
 * the database manager's operation state and the available database languages.
 */
using ServiceStack;
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using ServiceStack.Text;
using cyravik.AdminContract.Interfaces;
using cyravik.AdminContract.Dto;
using cyravik.Contract.Dto;
using cyravik.Contract.Common;

namespace cyravik.AdminContract.Operations.Maintenance
{
    [Description("Returns information about the current database")]
    [Route("/getdatabaseinformation", "POST,GET")]
    [DataContract]
    public class GetDatabaseInformation : IRequiresAdminSession
    {
        [DataMember(Order = 11)]
        public string ProductFolderName { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class GetDatabaseInformationResponse : IHasResponseStatus
    {
        /// <summary>
        /// These members start at Order 10, while ResponseStatus, though declared last, takes Order
        /// 1 and so serializes first.
        /// </summary>
        [DataMember(Order = 10)]
        public dtoDatabaseinformation DatabaseInformation { get; set; }

        [DataMember(Order = 11)]
        public string ProductConnection { get; set; }

        [DataMember(Order = 12)]
        public DatabaseManagerOperationState DatabaseManagerState { get; set; }

        [DataMember(Order = 13)]
        public string[] DatabaseLanguages { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
