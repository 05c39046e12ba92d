/*
 * Contract for transferring an old index from a repository path, sent as a POST to
 * /transferoldindex under a maintenance session. The response holds only a ResponseStatus.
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
  [Route("/transferoldindex", "POST")]
  [DataContract]
  public class TransferOldIndex : IRequiresMaintenanceSession
  {
    #region AutoProperties

    /// <summary>
    /// Path of the index repository to transfer from, sent as given.
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition)]
    public string IndexRepositoryPath { get; set; }

    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
    #endregion AutoProperties
  }

  [DataContract]
  public class TransferOldIndexResponse : IHasResponseStatus
  {
    #region AutoProperties
    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }
    #endregion AutoProperties
  }
}
