/*
 * A ServiceStack request/response pair served at /admin_getlookuppluginconfigurationproperties.
 * The request names a lookup plugin by name, class and an integer system reference. The response
 * returns three lists: configuration values, field configurations and extended field configuration
 * values. The DataMember Order values set where each member sits when data contract serialization
 * writes it.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

using cyravik.Contract.Interfaces;
using cyravik.Contract.Plugins.LookupPlugin;

using ServiceStack;

#endregion

// ReSharper disable once CheckNamespace
namespace cyravik.Contract.Operations.LookupPlugin
{


    [Description( "Gets an configuration of an lookup plugin instance" )]
    [Route( "/admin_getlookuppluginconfigurationproperties" )]
    [DataContract]
    public class Admin_GetLookupPluginConfigurationProperties : IRequiresDvSession
    {
        [DataMember( Order = 1 )] public Guid SessionGuid { get; set; }
        [DataMember( Order = 10 )] public string LookupPluginName { get; set; }
        [DataMember( Order = 11 )] public Int32 Systemreference { get; set; }
        [DataMember( Order = 11 )] public string LookupPluginClass { get; set; }
    }

    [DataContract]
    public class Admin_GetLookupPluginConfigurationPropertiesResponse : IHasResponseStatus
    {
        /// <summary>
        /// Because the response implements IHasResponseStatus, ServiceStack can report error
        /// details from a failed call through this property.
        /// </summary>
        [DataMember( Order = 1 )] public ResponseStatus ResponseStatus { get; set; }
        [DataMember( Order = 10 )] public IList<LookupPluginConfigurationValue> ConfigurationPropertyList { get; set; }
        [DataMember( Order = 11 )] public IList<LookupPluginFieldConfiguration> FieldConfigurationList { get; set; }

        [DataMember( Order = 12 )]
        public IList<LookupPluginExtendedFieldConfigurationValue> ExtendedFieldConfigurationPropertyList { get; set; }
    }
}
