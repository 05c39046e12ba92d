/*
 * Contract for listing the available lookup plugins. The request holds only a session GUID and its
 * route accepts both GET and POST, while the response returns dtoLookupplugin entries with a
 * ResponseStatus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ServiceStack;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;

namespace cyravik.Contract.Operations.LookupPlugin
{
  [Description("Gets a list of all avaiable lookup plugins ")]
  [Route("/admin_getlookupplugins", "GET,POST")]
  [DataContract]
  public class Admin_GetLookupPlugins : IRequiresDvSession
  {
    #region Constructors

    #endregion Constructors

    [DataMember(Order = 1)]
    public Guid SessionGuid { get; set; }
  }

  [DataContract]
  public class Admin_GetLookupPluginsResponse : IHasResponseStatus
  {
    #region Constructors

    #endregion Constructors

    #region Properties

    [DataMember(Order = 1)]
    public ResponseStatus ResponseStatus { get; set; }

    /// <summary>
    /// Plugin entries at order 2, after ResponseStatus at order 1.
    /// </summary>
    [DataMember(Order = 2)]
    public List<dtoLookupplugin> ResultList { get; set; }

    #endregion Properties
  }
}
