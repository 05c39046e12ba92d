using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ServiceStack;
using cyravik.Contract.Common;
using cyravik.Contract.Interfaces;

// ReSharper disable BuiltInTypeReferenceStyle
// ReSharper disable RedundantNameQualifier

namespace cyravik.Contract.Operations.LookupPlugin
{
  /// <summary>
  /// Runs a query against the lookup named by LookupName and returns one page of results. Paging
  /// members use fixed orders 201 and 202, so payload members added later must stay below 201.
  /// </summary>
  [Description("Retrieves the result set for a query from a lookup plugin")]
  [Route("/getlookuppluginresultset", "GET,POST")]
  [DataContract]
  public class GetLookupPluginResultSet : IRequiresDvSession
  {
    /// <summary>
    /// Name of the lookup to query.
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition)]
    public string LookupName { get; set; }
    /// <summary>
    /// Filter for the query.
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 1)]
    public dvExtendedRuleElement QueryDetails { get; set; }
    /// <summary>
    /// Sort conditions. Their order in the list is the order in which they are applied.
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 2)]
    public List<dvLookupSort> ResultSortConditions { get; set; }

    /// <summary>
    /// Results will be split into pages. This is the desired page number
    /// </summary>
    [DataMember(Order = 201)]
    public int PageNumber { get; set; }

    /// <summary>
    ///  Results will be split into pages. This is the size of one page
    /// </summary>
    [DataMember(Order = 202)]
    public int PageSize { get; set; }

    /// <summary>
    /// Requires a normal user session.
    /// </summary>
    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
  }

  /// <summary>
  /// Columns describes the keys of each dictionary in ResultList. For example, 45 results with a
  /// PageSize of 20 give a TotalPageCount of 3.
  /// </summary>
  [DataContract]
  public class GetLookupPluginResultSetResponse : IHasResponseStatus
  {
    /// <summary>
    /// Column definitions for the rows in ResultList.
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition)]
    public IList<dvObjectProperty> Columns { get; set; }
    /// <summary>
    /// Result set for given query
    /// </summary>
    [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 1)]
    public IList<Dictionary<string, object>> ResultList { get; set; }
    /// <summary>
    /// Number of results
    /// </summary>
    [DataMember(Order = 201)]
    public int TotalItemCount { get; set; }
    /// <summary>
    /// Number of pages of resultset
    /// </summary>
    [DataMember(Order = 202)]
    public int TotalPageCount { get; set; }

    /// <summary>
    /// Size of one page
    /// </summary>
    [DataMember(Order = 203)]
    public int PageSize { get; set; }

    /// <summary>
    /// Order 1 keeps the status ahead of the payload members.
    /// </summary>
    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }
  }
  
}
