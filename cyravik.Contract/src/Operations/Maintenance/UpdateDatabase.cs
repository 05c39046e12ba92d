/*
 * Contract for updating the current database with a POST to /updatedatabase under a maintenance
 * session and a chosen language. The response returns an API connection key and a system password
 * alongside the ResponseStatus.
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
  [Description("Updates the current database")]
  [Route("/updatedatabase", "POST")]
  [DataContract]
  public class UpdateDatabase : IRequiresMaintenanceSession
  {
    #region AutoProperties

    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }

    /// <summary>
    /// Language for the update, serialized at order 2 right after the session.
    /// </summary>
    [DataMember(Order = 2)]
    public string Language { get; set; }
    #endregion AutoProperties
  }

  [DataContract]
  public class UpdateDatabaseResponse : IHasResponseStatus
  {
    #region AutoProperties
    [DataMember(Order = 2)]
    public string ApiConnectionKey { get; set; }

    [DataMember(Order = 3)]
    public string SystemPassword { get; set; }

    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }
    #endregion AutoProperties
  }
}
