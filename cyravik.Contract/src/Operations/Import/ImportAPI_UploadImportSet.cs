/*
 * Contract for uploading an import set for bulk import via POST to /importapi_uploadimportset. The
 * request names the set, tags it and can ask for the import to begin once the upload is done. The
 * response returns the created batch import record and an upload GUID alongside the
 * ResponseStatus.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using ServiceStack;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;

// ReSharper disable RedundantNameQualifier
namespace cyravik.Contract.Operations.Import
{
  [Description("Uploads an importset for bulk imports")]
  [Route("/importapi_uploadimportset", "POST")]
  [DataContract]
  public class ImportAPI_UploadImportSet : IRequiresDvImportAccount
  {
    #region Ctor

    #endregion Ctor

    #region AutoProperties
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition)]
    public string ImportName { get; set; }

    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 1)]
    public string ImportTagName { get; set; }

    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 2)]
    public string BatchImportGuid { get; set; }

    /// <summary>
    /// Flag asking for the import to begin after the upload. ImportAPI_StartImport takes batch
    /// import ids for starting sets separately.
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 3)]
    public bool StartImportAfterUpload { get; set; }

    [DataMember(Order = 1)]
    public string UserName { get; set; }

    [DataMember(Order = 2)]
    public string Password { get; set; }

    [DataMember(Order = 3)]
    public int SystemReference { get; set; }
    #endregion AutoProperties 
  }

  [DataContract]
  public class ImportAPI_UploadImportSetResponse : IHasResponseStatus
  {
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition)]
    public dtoBatchimports BatchImport { get; set; }

    /// <summary>
    /// Upload GUID returned as a string, unlike the Guid-typed session fields in the other
    /// requests.
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 1)]
    public string UploadGuid { get; set; }

    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }

    #region Ctor

    #endregion Ctor

    #region AutoProperties
    #endregion AutoProperties 
  }
}
