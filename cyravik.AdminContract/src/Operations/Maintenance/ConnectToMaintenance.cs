/*
 * Defines the POST-only /connecttomaintenance request, which names a product folder alongside the
 * admin session GUID. Its response carries only ResponseStatus.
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
    [Route("/connecttomaintenance", "POST")]
    [DataContract]
    public class ConnectToMaintenance : IRequiresAdminSession
    {
        /// <summary>
        /// Identifies the product by folder name; the other maintenance requests in this namespace
        /// carry the same member at the same Order 11.
        /// </summary>
        [DataMember(Order = 11)]
        public string ProductFolderName { get; set; }

        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class ConnectToMaintenanceResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
