/*
 * Contract for starting a backup with a POST to /startbackup under a maintenance session. The
 * request carries a dvBackupInstruction and the response holds only a ResponseStatus.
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
  [Description("Starts backup")]
  [Route("/startbackup", "POST")]
  [DataContract]
  public class StartBackup : IRequiresMaintenanceSession
  {
    #region AutoProperties

    /// <summary>
    /// Backup instruction, the same type ReadBackupFile returns and StartRestore takes. Whether a
    /// backup is running is queried through GetBackupInformation.
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition)]
    public dvBackupInstruction BackupInstruction { get; set; }

    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
    #endregion AutoProperties
  }

  [DataContract]
  public class StartBackupResponse : IHasResponseStatus
  {
    #region AutoProperties
    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }
    #endregion AutoProperties
  }
}
