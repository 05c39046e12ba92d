/*
 * Contract for setting where the index is created, via POST to /setindexdirectory under a
 * maintenance session. The response holds only a ResponseStatus.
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
  [Description("Sets the location where the index is created")]
  [Route("/setindexdirectory", "POST")]
  [DataContract]
  public class SetIndexDirectory : IRequiresMaintenanceSession
  {
    #region AutoProperties

    /// <summary>
    /// Index location as a string. This contract places no check on its form, so an empty or
    /// malformed path reaches the server as sent.
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition)]
    public string IndexDirectory { get; set; }

    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
    #endregion AutoProperties
  }

  [DataContract]
  public class SetIndexDirectoryResponse : IHasResponseStatus
  {
    #region AutoProperties
    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }
    #endregion AutoProperties
  }
}
