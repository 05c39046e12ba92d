/*
 * Contract for ending a maintenance session with a POST to /maintenancelogout. The request names
 * the session by GUID and the response holds only a ResponseStatus.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Interfaces;
using ServiceStack;

// ReSharper disable BuiltInTypeReferenceStyle
// ReSharper disable RedundantNameQualifier
namespace cyravik.Contract.Operations.Maintenance
{
  [Description("Executes database maintenance logout")]
  [Route("/maintenancelogout", "POST")]
  [DataContract]
  public class MaintenanceLogout : IRequiresMaintenanceSession
  {
    /// <summary>
    /// GUID of the maintenance session to end.
    /// </summary>
    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
  }

  [DataContract]
  public class MaintenanceLogoutResponse : IHasResponseStatus
  {
    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }
  }
}
