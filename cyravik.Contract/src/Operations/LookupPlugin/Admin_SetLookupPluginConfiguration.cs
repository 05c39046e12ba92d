/*
 * Contract for creating or updating a lookup plugin instance via POST to
 * /admin_setlookuppluginconfiguration. Within a session, the request pairs the configuration
 * record with its property values and per-field settings. The response holds only a
 * ResponseStatus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ServiceStack;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using cyravik.Contract.Plugins.LookupPlugin;

namespace cyravik.Contract.Operations.LookupPlugin
{
  /// <summary>
  ///   Loads AND saves the given lookup plugins configuration
  /// </summary>
  [Description("Sets or creates a new instance of an lookup plugin with the given configuration")]
  [Route("/admin_setlookuppluginconfiguration", "POST")]
  [DataContract]
  public class Admin_SetLookupPluginConfiguration : IRequiresDvSession
  {
    #region Constructors

    #endregion Constructors

    #region AutoProperties

    /// <summary>
    /// Configuration record to create or update, ordered before the property and field lists.
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition)]
    public dtoLookuppluginconfiguration LookupPluginConfiguration { get; set; }

    /// <summary>
    ///   The dictionary does not contain any system internal configuration values, like LookupPluginConfigurationGuid, ...
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 1)]
    public IList<LookupPluginConfigurationValue> ConfigurationPropertyList { get; set; }

    /// <summary>
    /// Per-field settings for the plugin. LocalAdmin_GetLookupPluginConfigurationPropertiesResponse
    /// returns the same type, so a fetched list can be sent back here.
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 2)]
    public IList<LookupPluginFieldConfiguration> FieldConfigurationList { get; set; }

    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }


    #endregion AutoProperties
  }

  [DataContract]
  public class Admin_SetLookupPluginConfigurationResponse : IHasResponseStatus
  {
    #region Constructors

    #endregion Constructors

    #region AutoProperties

    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }

    #endregion AutoProperties
  }
}
