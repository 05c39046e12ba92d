/*
 * Contract for reading the details of a backup. A POST to /readbackupfile names the zipped backup
 * file under a maintenance session, and the response returns its content as a dvBackupInstruction
 * with a ResponseStatus. StartBackup and StartRestore take that same type as input, so a read
 * result can be passed into a restore request.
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
  [Description("Returns information about an backup")]
  [Route("/readbackupfile", "POST")]
  [DataContract]
  public class ReadBackupFile : IRequiresMaintenanceSession
  {
    #region AutoProperties

    /// <summary>
    /// Filename of zipped file like db.zip
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition)]
    public string BackupFile { get; set; }

    /// <summary>
    /// Maintenance session GUID at order 1.
    /// </summary>
    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
    #endregion AutoProperties
  }

  [DataContract]
  public class ReadBackupFileResponse : IHasResponseStatus
  {
    #region AutoProperties

    /// <summary>
    /// Dto-Object with content of backup-file
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition)]
    public dvBackupInstruction BackupInstruction { get; set; }

    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }

    #endregion AutoProperties
  }
}
