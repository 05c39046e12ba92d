/*
 * Request and response for /getinstalledproducts on POST or GET: only the session GUID goes in,
 * and the response returns dtoInstalledProduct entries as an IList at order 10, after
 * ResponseStatus at order 1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.AdminContract.Dto;
using cyravik.AdminContract.Interfaces;
using ServiceStack;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [Description("Shows installed products with path, service configuration and status")]
    [Route("/getinstalledproducts", "POST,GET")]
    [DataContract]
    public class GetInstalledProducts : IRequiresAdminSession
    {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class GetInstalledProductsResponse : IHasResponseStatus
    {
        /// <summary>
        /// Null unless the service fills it.
        /// </summary>
        [DataMember(Order = 10)]
        public IList<dtoInstalledProduct> InstalledProducts { get; set; }

        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
