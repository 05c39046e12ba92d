/*
 * Declares the batch-import administration operations: downloading an import set as a stream,
 * listing import users flat or as a tree, paging through imports and their logs, and listing
 * import sessions. It also covers updating an import user and setting resolved flags. Each request
 * carries a SessionGuid plus filters or payload. Each response other than the stream one pairs its
 * results with a ResponseStatus that ServiceStack fills on error. ImportAdmin_GetImportSetResponse
 * wraps an IStreamWriter and forwards WriteTo to it, with Options for response headers. The paged
 * list and log requests put PageNumber and PageSize at Orders 201 and 202, and their responses
 * return TotalItemCount, TotalPageCount and PageSize at Orders 201 to 203.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.Serialization;

using ServiceStack;

using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack.Web;

namespace cyravik.Contract.Operations.ImportAdmin
{
  /// <summary>
  /// Unlike the other requests here, this class has no DataContract or DataMember attributes, so
  /// DataContract-based serializers fall back to all its public properties in their default order.
  /// </summary>
  [Description("Retrieves the specified batchimportset (by batchimport id)"), Route("/importadmin_getimportset", "GET,POST")]
  public class ImportAdmin_GetImportSet : IRequiresDvSession
  {
    public Guid SessionGuid { get; set; }
    /// <summary>
    /// Several batch imports can be fetched as one set; BatchimportSetType and IncludeLog apply to
    /// all of them alike.
    /// </summary>
    public int[] Batchimportids { get; set; }
    public dvBatchimportSetDownloadType BatchimportSetType { get; set; }
    public bool IncludeLog { get; set; }
  }
  [DataContract]
  public class ImportAdmin_GetImportSetResponse : IStreamWriter, IHasOptions
  {
    /// <summary>
    /// Must be set before WriteTo runs; this response writes nothing itself and only passes the
    /// response stream through.
    /// </summary>
    IStreamWriter _streamWriter = null;
    public ImportAdmin_GetImportSetResponse(IStreamWriter streamWriter)
    {
      _streamWriter = streamWriter;
      Options = new Dictionary<string, string>();
    }
    public void WriteTo(Stream responseStream)
    {
      _streamWriter.WriteTo(responseStream);
    }

    [DataMember(Order = 10)]
    public IDictionary<string, string> Options { get; set; }
  }


  [Description("Gets all defined import users for the given system/tenant")]
  [Route("/importadmin_getimportusers", Verbs = "GET,POST")]
  [DataContract]
  public class ImportAdmin_GetImportUsers : IRequiresDvSession
  {
    [DataMember(Order = 10)]
    public int FilterByImportuserid { get; set; }
    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
  }
  [DataContract]
  public class ImportAdmin_GetImportUsersResponse : IHasResponseStatus
  {
    [DataMember(Order = 10)]
    public IList<dtoBatchimportusers> UserList { get; set; }
    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }
  }

  [Description("Gets all defined import users for the given system/tenant")]
  [Route("/importadmin_getimportuserstree", Verbs = "GET,POST")]
  [DataContract]
  public class ImportAdmin_GetImportUsersTree : IRequiresDvSession
  {
    /// <summary>
    /// UserId and the filters below narrow the tree; omitted integers arrive as 0 and omitted dates
    /// as DateTime.MinValue.
    /// </summary>
    [DataMember(Order = 10)]
    public int UserId { get; set; }
    /// <summary>
    /// The status mask is a plain int; this contract attaches no meaning to its individual bits.
    /// </summary>
    [DataMember(Order = 11)]
    public int ImportStatusMask { get; set; }
    [DataMember(Order = 12)]
    public string TextFilter { get; set; }
    [DataMember(Order = 13)]
    public DateTime FromFilter { get; set; }
    [DataMember(Order = 14)]
    public DateTime ToFilter { get; set; }
    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
  }
  [DataContract]
  public class ImportAdmin_GetImportUsersTreeResponse : IHasResponseStatus
  {
    [DataMember(Order = 10)]
    public IList<dvBatchImportUserTreeNode> ResultList { get; set; }

    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }
  }

  [Description("Gets all defined imports users for the specified filters")]
  [Route("/importadmin_getimportlist", Verbs = "GET,POST")]
  [DataContract]
  public class ImportAdmin_GetImportList : IRequiresDvSession
  {
    [DataMember(Order = 11)]
    public int UserId { get; set; }
    /// <summary>
    /// ImportStatusMask and ExcludedImportStatusMask are separate ints, so a client can send both
    /// in one request.
    /// </summary>
    [DataMember(Order = 12)]
    public int ImportStatusMask { get; set; }
    [DataMember(Order = 13)]
    public int ExcludedImportStatusMask { get; set; }
    [DataMember(Order = 14)]
    public string TextFilter { get; set; }
    [DataMember(Order = 15)]
    public DateTime FromFilter { get; set; }
    [DataMember(Order = 16)]
    public DateTime ToFilter { get; set; }
    /// <summary>
    /// The import list takes dvSortBatchImports, whereas ImportAdmin_GetImportLog takes
    /// dvSortBatchImportLogs, so each list has its own sort type.
    /// </summary>
    [DataMember(Order = 17)]
    public List<dvSortBatchImports> ResultSortConditions { get; set; }
    [DataMember(Order = 201)]
    public int PageNumber { get; set; }
    [DataMember(Order = 202)]
    public int PageSize { get; set; }
    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }

  }
  [DataContract]
  public class ImportAdmin_GetImportListResponse : IHasResponseStatus
  {
    /// <summary>
    /// ImportList holds one page, while TotalItemCount and TotalPageCount describe the full
    /// filtered result so a client can build paging controls.
    /// </summary>
    [DataMember(Order = 10)]
    public IList<dtoBatchimports> ImportList { get; set; }
    [DataMember(Order = 201)]
    public int TotalItemCount { get; set; }
    [DataMember(Order = 202)]
    public int TotalPageCount { get; set; }
    [DataMember(Order = 203)]
    public int PageSize { get; set; }

    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }

  }

  [Description("Gets all defined imports users for the specified filters")]
  [Route("/importadmin_getimportlog", Verbs = "GET,POST")]
  [DataContract]
  public class ImportAdmin_GetImportLog : IRequiresDvSession
  {
    /// <summary>
    /// BatchImportId and BatchImportSessionId both narrow the log; ImportAdmin_GetImportSessions
    /// lists the sessions that belong to one import.
    /// </summary>
    [DataMember(Order = 11)]
    public int BatchImportId { get; set; }
    [DataMember(Order = 12)]
    public int BatchImportSessionId { get; set; }
    [DataMember(Order = 13)]
    public List<dvSortBatchImportLogs> ResultSortConditions { get; set; }
    [DataMember(Order = 201)]
    public int PageNumber { get; set; }
    [DataMember(Order = 202)]
    public int PageSize { get; set; }
    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
  }
  [DataContract]
  public class ImportAdmin_GetImportLogResponse : IHasResponseStatus
  {
    /// <summary>
    /// LogList holds one page of entries, with the paging totals alongside it at Orders 201 to 203.
    /// </summary>
    [DataMember(Order = 10)]
    public IList<dtoBatchimportlog> LogList { get; set; }
    [DataMember(Order = 201)]
    public int TotalItemCount { get; set; }
    [DataMember(Order = 202)]
    public int TotalPageCount { get; set; }
    [DataMember(Order = 203)]
    public int PageSize { get; set; }

    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }

  }

  [Description("Gets all defined imports users for the specified filters")]
  [Route("/importadmin_getimportsessions", Verbs = "GET,POST")]
  [DataContract]
  public class ImportAdmin_GetImportSessions : IRequiresDvSession
  {
    [DataMember(Order = 11)]
    public int BatchImportId { get; set; }

    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }

  }
  [DataContract]
  public class ImportAdmin_GetImportSessionsResponse : IHasResponseStatus
  {
    [DataMember(Order = 10)]
    public IList<dtoBatchimportsessions> SessionList { get; set; }

    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }

  }



  [Description("Creates or updates (e.g. renames/disables) an import user")]
  [Route("/importadmin_setimportuser", Verbs = "POST")]
  [DataContract]
  public class ImportAdmin_SetImportUser : IRequiresDvSession
  {
    /// <summary>
    /// The same dto type goes in and comes back, so the client can read the saved user from the
    /// response rather than from its request.
    /// </summary>
    [DataMember(Order = 10)]
    public dtoBatchimportusers ImportUser { get; set; }
    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
  }
  [DataContract]
  public class ImportAdmin_SetImportUserResponse : IHasResponseStatus
  {
    [DataMember(Order = 10)]
    public dtoBatchimportusers ImportUser { get; set; }
    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }
  }




  /// <summary>
  /// Carries only ResponseStatus, so callers learn the outcome of the call from that field alone.
  /// </summary>
  [DataContract]
  public class ImportAdmin_SetImportCommentResponse : IHasResponseStatus
  {
    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }

  }



  [Description("Sets or deletes reolved flag on all defined batchimports ")]
  [Route("/importadmin_setimportresolvedflag", Verbs = "POST")]
  [DataContract]
  public class ImportAdmin_SetImportResolvedFlag : IRequiresDvSession
  {
    /// <summary>
    /// One Resolved value is applied to every ID in BatchImportIds, so setting some imports and
    /// clearing others takes two calls.
    /// </summary>
    [DataMember(Order = 11)]
    public int[] BatchImportIds { get; set; }
    [DataMember(Order = 12)]
    public bool Resolved { get; set; }
    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }

  }
  [DataContract]
  public class ImportAdmin_SetImportResolvedFlagResponse : IHasResponseStatus
  {
    /// <summary>
    /// No per-import result is returned; any error is reported for the whole call through
    /// ResponseStatus.
    /// </summary>
    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }

  }
}
