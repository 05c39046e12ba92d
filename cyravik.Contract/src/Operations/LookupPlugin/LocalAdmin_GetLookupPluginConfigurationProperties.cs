using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ServiceStack;
using cyravik.Contract.Interfaces;
using cyravik.Contract.Plugins.LookupPlugin;

namespace cyravik.Contract.Operations.LookupPlugin
{
  /// <summary>
  /// Reads the configuration properties of a lookup plugin. LookupPluginName and Systemreference
  /// are meant to be set together. Since Systemreference is an int, leaving it unset sends 0
  /// instead of null.
  /// </summary>
  [Description("Gets an configuration of an lookup plugin instance")]
  [Route("/localadmin_getlookuppluginconfigurationproperties", "GET,POST")]
  [DataContract]
  // ReSharper disable once InconsistentNaming
  public class LocalAdmin_GetLookupPluginConfigurationProperties : IRequiresDvSession
  {
    #region Constructors

    #endregion Constructors

    #region AutoProperties

    /// <summary>
    ///   Can be null, if set, the system will return the request configurations for the lookup implementation with the given  plugin and
    ///   systemreference(see below)
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition)]
    public string LookupPluginName { get; set; }

    /// <summary>
    ///   Sysref for which the configurations should be fetched. Must be also set if LookupimplementationName is set
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 1)]
    public int Systemreference { get; set; }

    /// <summary>
    /// Plugin class whose properties are requested.
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 2)]
    public string LookupPluginClass { get; set; }

    /// <summary>
    /// Requires a normal user session, not a maintenance session.
    /// </summary>
    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }

    #endregion AutoProperties
  }

  /// <summary>
  /// Returns three lists: general configuration values, field configurations and extended field
  /// configuration values.
  /// </summary>
  [DataContract]
  // ReSharper disable once InconsistentNaming
  public class LocalAdmin_GetLookupPluginConfigurationPropertiesResponse : IHasResponseStatus
  {
    /// <summary>
    /// General configuration values of the plugin.
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition)]
    public IList<LookupPluginConfigurationValue> ConfigurationPropertyList { get; set; }
    /// <summary>
    /// Field configuration of the plugin.
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 1)]
    public IList<LookupPluginFieldConfiguration> FieldConfigurationList { get; set; }
    /// <summary>
    /// Extended configuration values for the fields.
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 2)]
    public IList<LookupPluginExtendedFieldConfigurationValue> ExtendedFieldConfigurationPropertyList { get; set; }
    /// <summary>
    /// Order 1 keeps the status ahead of the payload members.
    /// </summary>
    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }
  }

}
