using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Runtime.Versioning;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;

//Generated with Version 26.2.2298.9648

namespace cyravik.Contract.Operations.MyWorkspaceFunctions
{ 
	/// <summary>Adds external objects to personal workspace</summary>
	[Description(@"Adds external objects to personal workspace")]
	[Route("/addobjectstomyworkspace", Verbs = "POST")]
	[DataContract]
	public class AddObjectsToMyWorkspace
		: IRequiresDvSession	{
		/// <summary>The token of a logged in user to authenticate the request.</summary>
		[DataMember(Order = 1)]
		public System.Guid SessionGuid { get; set; }

		/// <summary>
		/// Entries describe objects by reference rather than by plain ids.
		/// </summary>
		[DataMember(Order = 10)]
		public List<dvAddObjectToWorkspaceEntry> ObjectReferences { get; set; }

		/// <summary>
		/// Order 11 is unused here, so the numbering jumps from 10 to 12.
		/// </summary>
		[DataMember(Order = 12)]
		public System.Int32 UserId { get; set; }

	}

	/// <summary>
	/// Returns the objects actually added, which may differ from those requested.
	/// </summary>
	[DataContract]
	public class AddObjectsToMyWorkspaceResponse
		: IHasResponseStatus {
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }

		[DataMember(Order = 10)]
		public List<dtoObjectsBase> AddedObjectsList { get; set; }

	}


    /// <summary>Retrieves the list of personal workspace items (e.g. customer records, project files etc.)</summary>
	[Description(@"Retrieves the list of personal workspace items (e.g. customer records, project files etc.)")]
	[Route("/getmyworkspacequicksearchresults", Verbs = "GET,POST")]
	[DataContract]
	public class GetMyWorkspaceQuicksearchResults
		: IRequiresDvSession	{
		/// <summary>The token of a logged in user to authenticate the request.</summary>
		[DataMember(Order = 1)]
		public System.Guid SessionGuid { get; set; }

		/// <summary>
		/// Term matched against the workspace items.
		/// </summary>
		[DataMember(Order = 10)]
		public System.String SearchTerm { get; set; }

		[DataMember(Order = 11)]
		public List<dvSort> ResultSortConditions { get; set; }

		/// <summary>
		/// PageNumber and PageSize use orders 201 and 202, the same numbers the response uses for
		/// paging.
		/// </summary>
		[DataMember(Order = 201)]
		public System.Int32 PageNumber { get; set; }

		[DataMember(Order = 202)]
		public System.Int32 PageSize { get; set; }

	}

	[DataContract]
	public class GetMyWorkspaceQuicksearchResultsResponse
		: IHasResponseStatus {
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }

		[DataMember(Order = 10)]
		public IList<dtoObjectsBase> ResultList { get; set; }

		/// <summary>
		/// Total count and page count describe the whole result, not just this page; for example 45
		/// items at 20 per page give 3 pages.
		/// </summary>
		[DataMember(Order = 201)]
		public System.Int32 TotalItemCount { get; set; }

		[DataMember(Order = 202)]
		public System.Int32 TotalPageCount { get; set; }

		/// <summary>
		/// Echoes the page size that was actually applied, which may differ from the request.
		/// </summary>
		[DataMember(Order = 203)]
		public System.Int32 PageSize { get; set; }

	}


	/// <summary>Retrieves the list of personal workspace items (e.g. customer records, project files etc.)</summary>
	[Description(@"Retrieves the list of personal workspace items (e.g. customer records, project files etc.)")]
	[Route("/web_getmyworkspace", Verbs = "GET,POST")]
	[DataContract]
	public class Web_GetMyWorkspace
		: IRequiresDvSession, ISupportsDvRequestContext	{
		/// <summary>The token of a logged in user to authenticate the request.</summary>
		[DataMember(Order = 1)]
		public System.Guid SessionGuid { get; set; }

		/// <summary>An object with request information (e.g. language, country or source (desktop, web, mobile, service, plugin) just to name a few)</summary>
		[DataMember(Order = 2)]
		public dvRequestContext Context { get; set; }

		/// <summary>
		/// String identifier for the workspace node to browse.
		/// </summary>
		[DataMember(Order = 10)]
		public System.String WorkspaceItemId { get; set; }

		[DataMember(Order = 11)]
		public List<dvSort> ResultSortConditions { get; set; }

	}

	[DataContract]
	public class Web_GetMyWorkspaceResponse
		: IHasResponseStatus {
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }

		[DataMember(Order = 10)]
		public IList<dtoObjectsBase> ResultList { get; set; }

	}


	/// <summary>Adds objects to personal workspace</summary>
	[Description(@"Adds objects to personal workspace")]
	[Route("/addtomyworkspace", Verbs = "POST")]
	[DataContract]
	public class AddToMyWorkspace
		: IRequiresDvSession	{
		/// <summary>The token of a logged in user to authenticate the request.</summary>
		[DataMember(Order = 1)]
		public System.Guid SessionGuid { get; set; }

		/// <summary>
		/// Adds internal objects by numeric id, unlike the external-reference variants.
		/// </summary>
		[DataMember(Order = 10)]
		public List<System.Int32> ObjectIds { get; set; }

		[DataMember(Order = 11)]
		public System.Int32 UserId { get; set; }

	}

	[DataContract]
	public class AddToMyWorkspaceResponse
		: IHasResponseStatus {
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }

		/// <summary>
		/// Lists the objects that were added.
		/// </summary>
		[DataMember(Order = 10)]
		public List<dtoObjectsBase> AddedObjectsList { get; set; }

	}


	/// <summary>Retrieves the list of personal workspace items (e.g. customer records, project files etc.)</summary>
	[Description(@"Retrieves the list of personal workspace items (e.g. customer records, project files etc.)")]
	[Route("/getmyworkspace", Verbs = "GET,POST")]
	[DataContract]
	public class GetMyWorkspace
		: IRequiresDvSession	{
		/// <summary>The token of a logged in user to authenticate the request.</summary>
		[DataMember(Order = 1)]
		public System.Guid SessionGuid { get; set; }

		/// <summary>
		/// Only sort conditions are sent; there is no paging here.
		/// </summary>
		[DataMember(Order = 10)]
		public List<dvSort> ResultSortConditions { get; set; }

	}

	[DataContract]
	public class GetMyWorkspaceResponse
		: IHasResponseStatus {
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }

		[DataMember(Order = 10)]
		public IList<dtoObjectsBase> ResultList { get; set; }

	}


	/// <summary>Adds external objects to personal workspace</summary>
	[Description(@"Adds external objects to personal workspace")]
	[Route("/addexternalobjectstomyworkspace", Verbs = "POST")]
	[DataContract]
	public class AddExternalObjectsToMyWorkspace
		: IRequiresDvSession, ISupportsDvRequestContext	{
		/// <summary>The token of a logged in user to authenticate the request.</summary>
		[DataMember(Order = 1)]
		public System.Guid SessionGuid { get; set; }

		/// <summary>An object with request information (e.g. language, country or source (desktop, web, mobile, service, plugin) just to name a few)</summary>
		[DataMember(Order = 2)]
		public dvRequestContext Context { get; set; }

		/// <summary>
		/// External references are strings and are read together with ObjectTypeId.
		/// </summary>
		[DataMember(Order = 10)]
		public List<System.String> ObjectExternalReferences { get; set; }

		/// <summary>
		/// A single object type applies to every reference in this request.
		/// </summary>
		[DataMember(Order = 11)]
		public System.Int32 ObjectTypeId { get; set; }

		[DataMember(Order = 12)]
		public System.Int32 UserId { get; set; }

	}
}
