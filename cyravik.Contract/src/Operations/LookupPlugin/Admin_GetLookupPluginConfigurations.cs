/*
 * The ServiceStack request and response for /admin_getlookuppluginconfigurations. The request
 * takes a session GUID and an integer registered-system value, and the response returns a list of
 * lookup plugin configuration DTOs.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

using cyravik.Contract.Interfaces;
using cyravik.Contract.Dto;

using ServiceStack;

#endregion

// ReSharper disable once CheckNamespace
namespace cyravik.Contract.Operations.LookupPlugin
{


    [Description( "Retrieves all possible lookup plugin configurations for given systemreferenceguid" )]
    [Route( "/admin_getlookuppluginconfigurations" )]
    [DataContract]
    public class Admin_GetLookupPluginConfigurations : IRequiresDvSession
    {
        [DataMember( Order = 1 )] public Guid SessionGuid { get; set; }
        [DataMember( Order = 10 )] public Int32 RegisteredSystem { get; set; }
    }


    [DataContract]
    public class Admin_GetLookupPluginConfigurationsResponse : IHasResponseStatus
    {
        /// <summary>
        /// Because the type implements IHasResponseStatus, ServiceStack reports error details from
        /// a failed call through this property.
        /// </summary>
        [DataMember( Order = 1 )] public ResponseStatus ResponseStatus { get; set; }
        [DataMember( Order = 10 )] public IList<dtoLookuppluginconfiguration> ResultList { get; set; }
    }
}
