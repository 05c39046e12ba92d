/*
 * Response shape for a query of install processing steps. It holds an ordered list of
 * dtoProcessingStep items and a ResponseStatus, which is serialized first because of its Order 1.
 */
using cyravik.AdminContract.Common;
using cyravik.AdminContract.Dto;
using cyravik.AdminContract.Interfaces;
using ServiceStack;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace cyravik.AdminContract.Operations.InstalledProducts
{
    [DataContract]
    public class GetInstallProcessingStepsResponse : IHasResponseStatus
    {
        [DataMember(Order = 10)] public IList<dtoProcessingStep> Steps { get; set; }
        [DataMember(Order = 1)] public ResponseStatus ResponseStatus { get; set; }
    }
}
