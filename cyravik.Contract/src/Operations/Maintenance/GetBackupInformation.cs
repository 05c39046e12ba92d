/*
 * Contract for asking whether a backup is running, via GET or POST to /getbackupinformation. The
 * request carries only a maintenance session GUID, and the response returns a
 * BackupManagerOperationState with a ResponseStatus.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Interfaces;
using ServiceStack;
using cyravik.Contract.Common;

// ReSharper disable BuiltInTypeReferenceStyle
// ReSharper disable RedundantNameQualifier
namespace cyravik.Contract.Operations.Maintenance
{
  [Description("Returns information about the current state of backup (running or not)")]
  [Route("/getbackupinformation", "GET,POST")]
  [DataContract]
  public class GetBackupInformation : IRequiresMaintenanceSession
  {
    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
  }

  [DataContract]
  public class GetBackupInformationResponse : IHasResponseStatus
  {
    #region Ctor

    #endregion Ctor

    #region AutoProperties

    /// <summary>
    /// Current state of backupn
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition)]
    public BackupManagerOperationState BackupManagerState { get; set; }

    /// <summary>
    /// ServiceStack fills this with error details when the call fails, so check it before reading
    /// BackupManagerState.
    /// </summary>
    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }

    #endregion AutoProperties 

    #region Methods
    #endregion Methods
  }
}
