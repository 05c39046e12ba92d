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
  /// <summary>
  /// Registers the first system with its file store, import store and server name. Both addresses
  /// are directory paths in UNC form.
  /// </summary>
  [Description("Sets the first registered system")]
  [Route("/setfirstregisteredsystem", "POST")]
  [DataContract]
  public class SetFirstRegisteredSystem : IRequiresMaintenanceSession
  {
    #region AutoProperties

    /// <summary>
    /// Address of file-store (UNC path to directory)
    /// </summary>
    [DataMember(Order = (int)(DataContractOrder.DataMemberStartPosition))]
    public string FileStoreAddress { get; set; }

    /// <summary>
    /// Address of import store (UNC path to directory)
    /// </summary>
    [DataMember(Order = (int)(DataContractOrder.DataMemberStartPosition + 1))]
    public string ImportStoreAddress { get; set; }

    /// <summary>
    /// Name of ecm-server
    /// </summary>
    [DataMember(Order = (int)(DataContractOrder.DataMemberStartPosition + 2))]
    public string Systemname { get; set; }

    /// <summary>
    /// Maintenance session obtained from MaintenanceLogin.
    /// </summary>
    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
    #endregion AutoProperties
  }

  /// <summary>
  /// Has no payload, so success shows only through ResponseStatus.
  /// </summary>
  [DataContract]
  public class SetFirstRegisteredSystemResponse : IHasResponseStatus
  {
    #region AutoProperties
    /// <summary>
    /// Order 1, the same position it has in every other response.
    /// </summary>
    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }
    #endregion AutoProperties
  }
}
