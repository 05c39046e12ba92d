/*
 * Request and response contract for starting the import of import sets already on the server. A
 * POST to /importapi_startimport carries the batch import ids plus the import account fields, and
 * the reply holds only a ResponseStatus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ServiceStack;
using cyravik.Contract.Interfaces;

// ReSharper disable RedundantNameQualifier
namespace cyravik.Contract.Operations.Import
{
  [Description("Starts import process for existing/uploaded importsets")]
  [Route("/importapi_startimport", "POST")]
  [DataContract]
  public class ImportAPI_StartImport : IRequiresDvImportAccount
  {
    #region Process

    /// <summary>
    /// Ids of the import sets to start, placed at the shared start position that each request here
    /// uses for its own data.
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition)]
    public List<Int32> BatchImportIds { get; set; }

    [DataMember(Order = 1)]
    public string UserName { get; set; }

    [DataMember(Order = 2)]
    public string Password { get; set; }

    [DataMember(Order = 3)]
    public int SystemReference { get; set; }

    #endregion Process
  }

  [DataContract]
  public class ImportAPI_StartImportResponse : IHasResponseStatus
  {
    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }
  }
}
