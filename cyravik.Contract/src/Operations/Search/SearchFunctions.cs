/*
 * Declares the ServiceStack messages for search helpers and saved queries: autocomplete lookup,
 * and deleting, saving and listing stored queries. Each request carries a SessionGuid at Order 1
 * and binds to a route. The Response classes put ResponseStatus at Order 1, ahead of any payload.
 * Saved queries travel as dtoUsersandqueries. An advanced save adds a dtoConstr definition, and
 * its response returns that definition next to the saved entry. A simple save sends and returns
 * the entry alone.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ServiceStack;

namespace cyravik.Contract.Operations.Search
{
	[Description("Retrieves autocomplete values for a given term")]
	[DataContract]
	[Route("/getautocompletesuggestions", "GET,POST")]
	public class GetAutocompleteSuggestions : IRequiresDvSession
	{
		/// <summary>
		/// The first part of an audit trail search term to get autocomplete values for
		/// </summary>
		[DataMember(Order = 10)]
		public string SearchTerm { get; set; }

		[DataMember(Order = 1)]
		public Guid SessionGuid { get; set; }
	}

	[DataContract]
	public class GetAutocompleteSuggestionsResponse : IHasResponseStatus
	{
		/// <summary>
		/// The suggestions are plain strings, with no ids or other data attached to each term.
		/// </summary>
		[DataMember(Order = 10)]
		public IList<string> SuggestionList { get; set; }

		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }
	}

	[Description("Deletes saved queries")]
	[DataContract]
	[Route("/deletesavedqueries", "POST")]
	public class DeleteSavedQueries : IRequiresDvSession
	{
		/// <summary>
		/// The ids come as a list, so one call can delete several saved queries.
		/// </summary>
		[DataMember(Order = 10)]
		public List<int> UsersAndQueriesIds { get; set; }

		[DataMember(Order = 1)]
		public Guid SessionGuid { get; set; }
	}

	[DataContract]
	public class DeleteSavedQueriesResponse : IHasResponseStatus
	{
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }
	}

	[Description("Stores an advanced or profile query to allow for later re-issuing the query by current user or other group members")]
	[DataContract]
	[Route("/saveadvancedquery", "POST")]
	public class SaveAdvancedQuery : IRequiresDvSession
	{
		[DataMember(Order = 10)]
		public dtoUsersandqueries UsersandqueriesObject { get; set; }

		/// <summary>
		/// Only the advanced save carries a dtoConstr; SaveSimpleQuery below sends just the
		/// UsersandqueriesObject.
		/// </summary>
		[DataMember(Order = 11)]
		public dtoConstr QueryDefinition { get; set; }

		[DataMember(Order = 1)]
		public Guid SessionGuid { get; set; }
	}

	[DataContract]
	public class SaveAdvancedQueryResponse : IHasResponseStatus
	{
		[DataMember(Order = 10)]
		public dtoUsersandqueries SavedQuery { get; set; }

		[DataMember(Order = 11)]
		public dtoConstr SavedQueryDefinition { get; set; }

		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }
	}

	[Description("Stores a query string to allow for re-entering the search term by current user or other group members")]
	[DataContract]
	[Route("/savesimplequery", "POST")]
	public class SaveSimpleQuery : IRequiresDvSession
	{
		[DataMember(Order = 10)]
		public dtoUsersandqueries UsersandqueriesObject { get; set; }

		[DataMember(Order = 1)]
		public Guid SessionGuid { get; set; }
	}

	[DataContract]
	public class SaveSimpleQueryResponse : IHasResponseStatus
	{
		[DataMember(Order = 10)]
		public dtoUsersandqueries SavedQuery { get; set; }

		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }
    }

	[Description("Retrieves the list of saved queries (or single items) for the currently logged in user.")]
	[DataContract]
	[Route("/getsavedqueries", "GET,POST")]
	public class GetSavedQueries : IRequiresDvSession
	{
		[DataMember(Order = 10)]
		public string FilterByQueryType { get; set; }

		/// <summary>
		/// An omitted FilterByUsersAndQueriesId arrives as 0 because it is an int,
		/// FilterByQueryType arrives as null, and IncludeQueryDetails arrives as false.
		/// </summary>
		[DataMember(Order = 11)]
		public int FilterByUsersAndQueriesId { get; set; }

		[DataMember(Order = 12)]
		public bool IncludeQueryDetails { get; set; }

		[DataMember(Order = 1)]
		public Guid SessionGuid { get; set; }
	}
}
