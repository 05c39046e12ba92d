/*
 * Contract for setting one comment on every batch import listed by id, sent as a POST to
 * /importadmin_setimportcomment within a session identified by SessionGuid.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using ServiceStack;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;

namespace cyravik.Contract.Operations.ImportAdmin
{
  [Description("Sets a comment for all defined batchimports")]
  [Route("/importadmin_setimportcomment", "POST")]
  [DataContract]
  // ReSharper disable once InconsistentNaming
  public class ImportAdmin_SetImportComment : IRequiresDvSession
  {
    /// <summary>
    /// Numbering begins at the start position plus one, so this request leaves the start position
    /// itself unused.
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 1)]
    public Int32[] BatchImportIds { get; set; }
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 2)]
    public String Comment { get; set; }
    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
  }
}
