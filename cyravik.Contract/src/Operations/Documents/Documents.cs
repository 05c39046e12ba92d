/*
 * Defines the request and response message pairs for four document-version operations: writing and
 * reading a version's full text, clearing a version's delete flag, and setting its version number.
 * ServiceStack binds each request to the route in its Route attribute and pairs it by name with
 * the response type of the same name plus "Response". Each request carries the target VersionId
 * and a SessionGuid. Each response exposes a ResponseStatus that ServiceStack fills when the
 * handler fails. DataMember Order values put SessionGuid first on the wire, then the operation's
 * own fields.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using ServiceStack;
using System.ComponentModel;
using ServiceStack.Web;
using ServiceStack.Text;

using cyravik.Contract.Interfaces;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;

namespace cyravik.Contract.Operations.Documents
{
  #region SetVersionFulltext
  [Description("Writes full text data back to a document version for indexing. This allows e.g. OCR'ed fulltext to be corrected.")]
  [Route("/setversionfulltext", Verbs = "POST")]
  [DataContract]
  public class SetVersionFulltext : IRequiresDvSession
  {
    /// <summary>
    /// VersionId and Fulltext are plain values, so an omitted VersionId arrives as 0 and an omitted
    /// Fulltext as null; Orders 10 and 11 keep the ID ahead of the text.
    /// </summary>
    [DataMember(Order = 10)]
    public int VersionId { get; set; }
    [DataMember(Order = 11)]
    public string Fulltext { get; set; }
    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
  }
  [DataContract]
  public class SetVersionFulltextResponse : IHasResponseStatus
  {
    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }

  }
  #endregion
  #region GetVersionFulltext
  /// <summary>
  /// Accepts both GET and POST, unlike the three write operations in this file, which only accept
  /// POST.
  /// </summary>
  [Description("Retrieves extracted full text of a document version")]
  [Route("/getversionfulltext", Verbs = "GET,POST")]
  [DataContract]
  public class GetVersionFulltext : IRequiresDvSession
  {
    [DataMember(Order = 10)]
    public int VersionId { get; set; }
    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
  }
  [DataContract]
  public class GetVersionFulltextResponse : IHasResponseStatus
  {
    /// <summary>
    /// Fulltext is null unless the handler assigns it, so clients should check ResponseStatus
    /// before reading it.
    /// </summary>
    [DataMember(Order = 10)]
    public string Fulltext { get; set; }

    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }

  }
  #endregion
  #region RemoveVersionDeleteFlag
  [Description("Removes a delete flag from a single document version")]
  [Route("/removeversiondeleteflag", Verbs = "POST")]
  [DataContract]
  public class RemoveVersionDeleteFlag : IRequiresDvSession
  {
    [DataMember(Order = 10)]
    public int VersionId { get; set; }
    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
  }
  [DataContract]
  public class RemoveVersionDeleteFlagResponse : IHasResponseStatus
  {
    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }

  }
  #endregion
  #region SetVersionNumber
  [Description("Sets version number for existing a document version")]
  [Route("/setversionnumber", Verbs = "POST")]
  [DataContract]
  public class SetVersionNumber : IRequiresDvSession
  {
    [DataMember(Order = 10)]
    public int VersionId { get; set; }
    /// <summary>
    /// Order 15 places VersionNumber after VersionId on the wire; SessionGuid still comes first
    /// with Order 1.
    /// </summary>
    [DataMember(Order = 15)]
    public dvVersionNumber VersionNumber { get; set; }
    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
  }
  [DataContract]
  public class SetVersionNumberResponse : IHasResponseStatus
  {
    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }

  }
  #endregion
}
