using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Versioning;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;

//Generated with Version 26.2.2298.9648

namespace cyravik.Contract.Operations.FavoritesFunctions
{ 
	/// <summary>Allows browsing and navigation in favorites</summary>
	[Description(@"Allows browsing and navigation in favorites")]
	[Route("/web_getfavorites", Verbs = "GET,POST")]
	[DataContract]
	public class Web_GetFavorites
		: IRequiresDvSession	{
		/// <summary>The token of a logged in user to authenticate the request.</summary>
		[DataMember(Order = 1)]
		public System.Guid SessionGuid { get; set; }

		/// <summary>
		/// String identifier for the node to browse; the service decides how an empty value is
		/// handled.
		/// </summary>
		[DataMember(Order = 10)]
		public System.String FavoriteItemId { get; set; }

		/// <summary>
		/// Sort conditions for the returned items.
		/// </summary>
		[DataMember(Order = 11)]
		public List<dvSort> ResultSortConditions { get; set; }

	}

	/// <summary>
	/// Shares its result type with GetFavoritesResponse.
	/// </summary>
	[DataContract]
	public class Web_GetFavoritesResponse
		: IHasResponseStatus {
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }

		[DataMember(Order = 10)]
		public IList<dtoObjectsBase> ResultList { get; set; }

	}


	/// <summary>Retrieves the list of personal favorites</summary>
	[Description(@"Retrieves the list of personal favorites")]
	[Route("/getfavorites", Verbs = "GET,POST")]
	[DataContract]
	public class GetFavorites
		: IRequiresDvSession	{
		/// <summary>The token of a logged in user to authenticate the request.</summary>
		[DataMember(Order = 1)]
		public System.Guid SessionGuid { get; set; }

		/// <summary>
		/// Returns the caller's personal favorites list.
		/// </summary>
		[DataMember(Order = 10)]
		public List<dvSort> ResultSortConditions { get; set; }

	}

	[DataContract]
	public class GetFavoritesResponse
		: IHasResponseStatus {
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }

		[DataMember(Order = 10)]
		public IList<dtoObjectsBase> ResultList { get; set; }

	}


	/// <summary>Adds objects to personal favorites</summary>
	[Description(@"Adds objects to personal favorites")]
	[Route("/addtofavorites", Verbs = "POST")]
	[DataContract]
	public class AddToFavorites
		: IRequiresDvSession	{
		/// <summary>The token of a logged in user to authenticate the request.</summary>
		[DataMember(Order = 1)]
		public System.Guid SessionGuid { get; set; }

		/// <summary>
		/// Several objects can be added in one call.
		/// </summary>
		[DataMember(Order = 10)]
		public List<System.Int32> ObjectIds { get; set; }

		/// <summary>
		/// UserId travels next to the session token; which of the two decides the target user is up
		/// to the service.
		/// </summary>
		[DataMember(Order = 11)]
		public System.Int32 UserId { get; set; }

	}

	[DataContract]
	public class AddToFavoritesResponse
		: IHasResponseStatus {
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }

	}


	/// <summary>Removes objects from personal favorites</summary>
	[Description(@"Removes objects from personal favorites")]
	[Route("/removefromfavorites", Verbs = "POST")]
	[DataContract]
	public class RemoveFromFavorites
		: IRequiresDvSession	{
		/// <summary>The token of a logged in user to authenticate the request.</summary>
		[DataMember(Order = 1)]
		public System.Guid SessionGuid { get; set; }

		/// <summary>
		/// Mirrors AddToFavorites with the same list and user fields.
		/// </summary>
		[DataMember(Order = 10)]
		public List<System.Int32> ObjectIds { get; set; }

		[DataMember(Order = 11)]
		public System.Int32 UserId { get; set; }

	}

	[DataContract]
	public class RemoveFromFavoritesResponse
		: IHasResponseStatus {
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }

	}
}
