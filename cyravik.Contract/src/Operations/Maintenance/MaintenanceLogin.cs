using System.ComponentModel;
using System.Runtime.Serialization;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using ServiceStack;

// ReSharper disable BuiltInTypeReferenceStyle
// ReSharper disable RedundantNameQualifier
namespace cyravik.Contract.Operations.Maintenance
{
  /// <summary>
  /// The only maintenance request that does not implement IRequiresMaintenanceSession. It
  /// authenticates with username and password and returns the session that the other maintenance
  /// calls need.
  /// </summary>
  [Description("Executes database maintenance login ")]
  [Route("/maintenancelogin", "POST")]
  [DataContract]
  public class MaintenanceLogin
  {
    #region AutoProperties

    /// <summary>
    /// Username of maintenance login
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition)]
    public string Username { get; set; }

    /// <summary>
    /// Password of maintenance login
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 1)]
    public string Password { get; set; }

    /// <summary>
    /// Language which should be prefered for maintenance login
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 2)]
    public string Language { get; set; }

    #endregion AutoProperties 
  }

  /// <summary>
  /// MaintenanceSession holds the session whose GUID is sent as SessionGuid in later maintenance
  /// requests. The response also reports the database manager state and whether the server is in
  /// maintenance mode.
  /// </summary>
  [DataContract]
  public class MaintenanceLoginResponse : IHasResponseStatus
  {
    /// <summary>
    /// Dto of current maintenance session
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition)]
    public dtoMaintenanceusersession MaintenanceSession { get; set; }

    /// <summary>
    /// Full database manager status. This can be used to get more detailled information about the current status.
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 1)]
    public DatabaseManagerOperationState DatabaseManagerStatus { get; set; }

    /// <summary>
    ///   Returns true if server is in maintenance mode, else false.
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 2)]
    public bool ServerIsInMaintenanceMode { get; set; }

    /// <summary>
    /// Order 1 keeps the status ahead of the payload members.
    /// </summary>
    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }
  }
}
