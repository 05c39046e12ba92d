/*
 * Declares /getproductconfiguration, a route with no verb restriction. It takes the installed
 * product's FolderName, at Order 10 rather than 11, and returns that product's stored
 * configuration as a dtoProductConfiguration alongside ResponseStatus.
 */
using cyravik.AdminContract.Dto;
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [Description("Reads a configuration file for an installed product")]
    [Route("/getproductconfiguration")]
    [DataContract]
    public class GetProductConfiguration : IRequiresAdminSession
    {
        [DataMember(Order = 10)] public string FolderName { get; set; }

        [DataMember(Order = 1)] public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class GetProductConfigurationResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)] public dtoProductConfiguration StoredConfiguration { get; set; }
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
