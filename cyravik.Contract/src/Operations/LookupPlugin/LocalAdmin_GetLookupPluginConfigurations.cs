/*
 * Contract for listing the lookup plugin configurations of one registered system, using GET or
 * POST to /localadmin_getlookuppluginconfigurations within a session. The response returns
 * dtoLookuppluginconfiguration records and a ResponseStatus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ServiceStack;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;

namespace cyravik.Contract.Operations.LookupPlugin
{
  [Description("Retrieves all possible lookup plugin configurations for given systemreferenceguid")]
  [Route("/localadmin_getlookuppluginconfigurations", "GET,POST")]
  [DataContract]
  // ReSharper disable once InconsistentNaming
  public class LocalAdmin_GetLookupPluginConfigurations : IRequiresDvSession
  {
    /// <summary>
    /// Registered system whose configurations are listed, sent as an int.
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition)]
    public int RegisteredSystem { get; set; }

    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
  }

  [DataContract]
  public class LocalAdmin_GetLookupPluginConfigurationsResponse : IHasResponseStatus
  {
    /// <summary>
    /// Matching configuration records, of the same element type that
    /// Admin_SetLookupPluginConfiguration accepts.
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition)]
    public IList<dtoLookuppluginconfiguration> ResultList { get; set; }

    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }
  }
}
