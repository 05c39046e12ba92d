/*
 * Declares the /getlicenses request (POST or GET), which asks for every license of one product
 * identified by its folder name. The response carries a list of dtoLicenseContainer items and the
 * usual ResponseStatus for errors.
 */
using cyravik.AdminContract.Dto;
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [Description("Shows all licenses of specified Product")]
    [Route("/getlicenses", "POST,GET")]
    [DataContract]
    public class GetLicenses : IRequiresAdminSession
    {
        [DataMember(Order = 11)] public string ProductFolderName { get; set; }

        [DataMember(Order = 1)] public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class GetLicensesResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)] public IList<dtoLicenseContainer> Licenses { get; set; }
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
