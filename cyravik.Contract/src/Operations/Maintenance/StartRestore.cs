/*
 * Contract for restoring a chosen backup with a POST to /startrestore under a maintenance session.
 * The request carries the backup instruction, such as one returned by ReadBackupFile, and the
 * response holds only a ResponseStatus.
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
  [Description("Starts the restoring of a choosen backupfile")]
  [Route("/startrestore", "POST")]
  [DataContract]
  public class StartRestore : IRequiresMaintenanceSession
  {
    #region AutoProperties

    /// <summary>
    /// Dto-instance of backup instruction
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition)]
    public dvBackupInstruction BackupInstruction { get; set; }

    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
    #endregion AutoProperties
  }

  [DataContract]
  public class StartRestoreResponse : IHasResponseStatus
  {
    #region AutoProperties
    /// <summary>
    /// Only a status comes back, so this response reports nothing about the restore beyond
    /// acceptance or error.
    /// </summary>
    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }
    #endregion AutoProperties
  }
}
