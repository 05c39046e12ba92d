/*
 * Defines the ServiceStack request and response messages for administering image resources. Each
 * request class carries a SessionGuid and binds to a POST or GET route, and each is paired by name
 * with a class ending in Response that carries a ResponseStatus. Entries are created or changed by
 * name through Admin_SetImageResourceEntry, while their content goes through the separate
 * set-content and copy operations, which also address the entry by Name. Every DataMember fixes
 * its wire position with an Order, and in this file SessionGuid and ResponseStatus always take
 * Order 1, so they lead the serialized message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ServiceStack;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using cyravik.Contract.Common;

namespace cyravik.Contract.Operations.ImageResources
{
	[Description("Creates or modifies image resource entries (name/description, not image content)")]
	[DataContract]
	[Route("/admin_setimageresourceentry", "POST")]
	public class Admin_SetImageResourceEntry : IRequiresDvSession
	{
		/// <summary>
		/// Name is the only entry identifier carried by the delete, set-content and copy requests
		/// below, so it is what ties those operations to an entry.
		/// </summary>
		[DataMember(Order = 10)]
		public string Name { get; set; }

		/// <summary>
		/// Imagetype is an int, so a client that leaves it out sends 0 rather than null.
		/// </summary>
		[DataMember(Order = 11)]
		public int Imagetype { get; set; }

		[DataMember(Order = 12)]
		public string Mimetype { get; set; }

		[DataMember(Order = 13)]
		public string Description { get; set; }

		[DataMember(Order = 1)]
		public Guid SessionGuid { get; set; }
	}

	[DataContract]
	public class Admin_SetImageResourceEntryResponse : IHasResponseStatus
	{
		/// <summary>
		/// Returns the resulting entry as a dtoImageresources, the same element type that
		/// Admin_GetImageResources returns in its list.
		/// </summary>
		[DataMember(Order = 10)]
		public dtoImageresources ImageResource { get; set; }

		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }
	}

	[Description("Deletes an image resource entry")]
	[DataContract]
	[Route("/admin_deleteimageresourceentry", "POST")]
	public class Admin_DeleteImageResourceEntry : IRequiresDvSession
	{
		[DataMember(Order = 10)]
		public string Name { get; set; }

		[DataMember(Order = 1)]
		public Guid SessionGuid { get; set; }
	}

	[DataContract]
	public class Admin_DeleteImageResourceEntryResponse : IHasResponseStatus
	{
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }
	}

	[Description("Retrieves image resource entries")]
	[DataContract]
	[Route("/admin_getimageresources", "GET,POST")]
	public class Admin_GetImageResources : IRequiresDvSession
	{
		[DataMember(Order = 10)]
		public string FilterByName { get; set; }

		/// <summary>
		/// Because int cannot be null, an omitted FilterByImagetype arrives as 0, while an omitted
		/// FilterByName arrives as null.
		/// </summary>
		[DataMember(Order = 11)]
		public int FilterByImagetype { get; set; }

		/// <summary>
		/// Both Include flags are false when omitted, so a caller has to set them explicitly.
		/// </summary>
		[DataMember(Order = 12)]
		public bool IncludeContentInResponse { get; set; }

		[DataMember(Order = 13)]
		public bool IncludeSmallImageInResponse { get; set; }

		[DataMember(Order = 14)]
		public dvImageResourceContent ImageToStream { get; set; }

		[DataMember(Order = 1)]
		public Guid SessionGuid { get; set; }
	}

	[DataContract]
	public class Admin_GetImageResourcesResponse : IHasResponseStatus
	{
		[DataMember(Order = 10)]
		public IList<dtoImageresources> ImageResourceList { get; set; }

		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }
	}

	[Description("Sets the content of an existing image resource entry. Content should be included as http file upload")]
	[DataContract]
	[Route("/admin_setimageresourcecontent", "POST")]
	public class Admin_SetImageResourceContent : IRequiresDvSession
	{
		[DataMember(Order = 10)]
		public string Name { get; set; }

		/// <summary>
		/// The Order jumps from 10 to 13; DataContract ordering only needs rising numbers, not
		/// consecutive ones.
		/// </summary>
		[DataMember(Order = 13)]
		public dvImageResourceContent ResourceToSet { get; set; }

		[DataMember(Order = 1)]
		public Guid SessionGuid { get; set; }
	}

	[DataContract]
	public class Admin_SetImageResourceContentResponse : IHasResponseStatus
	{
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }
	}

	[Description("Copies image resource content from one field to another")]
	[DataContract]
	[Route("/admin_copyimageresourcecontent", "POST")]
	public class Admin_CopyImageResourceContent : IRequiresDvSession
	{
		[DataMember(Order = 10)]
		public string Name { get; set; }

		/// <summary>
		/// CopyFrom and CopyTo use dvImageResourceContent, the same type as ImageToStream and
		/// ResourceToSet.
		/// </summary>
		[DataMember(Order = 11)]
		public dvImageResourceContent CopyFrom { get; set; }

		[DataMember(Order = 12)]
		public dvImageResourceContent CopyTo { get; set; }

		[DataMember(Order = 1)]
		public Guid SessionGuid { get; set; }
	}

	[DataContract]
	public class Admin_CopyImageResourceContentResponse : IHasResponseStatus
	{
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }
	}
}
