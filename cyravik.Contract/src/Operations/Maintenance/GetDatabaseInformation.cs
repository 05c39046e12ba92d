using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;

// ReSharper disable BuiltInTypeReferenceStyle
// ReSharper disable RedundantNameQualifier
namespace cyravik.Contract.Operations.Maintenance
{
  /// <summary>
  /// Reads database information without changing anything, so GET works as well as POST.
  /// </summary>
  [Description("Returns information about the current database")]
  [Route("/getdatabaseinformation", "GET,POST")]
  [DataContract]
  public class GetDatabaseInformation : IRequiresMaintenanceSession
  {
    /// <summary>
    /// Maintenance session obtained from MaintenanceLogin.
    /// </summary>
    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
  }

  /// <summary>
  /// Returns the database details, the manager state and the supported languages. DatabaseLanguages
  /// gives the values that are usable as Language in MaintenanceLogin and UpdateDatabase.
  /// </summary>
  [DataContract]
  public class GetDatabaseInformationResponse : IHasResponseStatus
  {
    #region AutoProperties

    /// <summary>
    /// Information about database, like version number(s), languages, ...
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition)]
    public dtoDatabaseinformation DatabaseInformation { get; set; }

    /// <summary>
    /// State of Database-Manager 
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 1)]
    public DatabaseManagerOperationState DatabaseManagerState { get; set; }

    /// <summary>
    /// Languages which are supported by database
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 2)]
    public string[] DatabaseLanguages { get; set; }

    /// <summary>
    /// Order 1 keeps the status ahead of the payload members.
    /// </summary>
    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }

    #endregion AutoProperties 
  }
}
