/*
 * Contract for deleting and unloading lookup plugin configurations by id, sent as a POST to
 * /admin_deletelookuppluginconfiguration within a session. The response carries only a
 * ResponseStatus, which ServiceStack fills with error details when the service fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ServiceStack;
using cyravik.Contract.Interfaces;

namespace cyravik.Contract.Operations.LookupPlugin
{
  [Description("Deletes an instance of an lookup plugin with the given LookupPluginConfigurationId and unloads it")]
  [Route("/admin_deletelookuppluginconfiguration", "POST")]
  [DataContract]
  public class Admin_DeleteLookupPluginConfiguration : IRequiresDvSession
  {
    #region Constructors

    #endregion Constructors

    #region AutoProperties

    /// <summary>
    /// The list of the LookupPluginConfigurationId for unloading an deleting
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition)]
    public List<int> LookupPluginConfigurationId { get; set; }

    /// <summary>
    /// Session GUID at order 1, the slot every session-bound request in these files uses.
    /// </summary>
    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }

    #endregion AutoProperties
  }


  [DataContract]
  public class Admin_DeleteLookupPluginConfigurationResponse : IHasResponseStatus
  {
    #region Constructors

    #endregion Constructors

    #region AutoProperties
    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }
    #endregion AutoProperties
  }
  
}
