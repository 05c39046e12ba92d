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

namespace cyravik.Contract.Operations.NotesFunctions
{ 
	/// <summary>Retrieves notes by note id or by object id. Requires read permission to the base object</summary>
	[Description(@"Retrieves notes by note id or by object id. Requires read permission to the base object")]
	[Route("/getnotes", Verbs = "GET,POST")]
	[DataContract]
	public class GetNotes
		: IRequiresDvSession	{
		/// <summary>The token of a logged in user to authenticate the request.</summary>
		[DataMember(Order = 1)]
		public System.Guid SessionGuid { get; set; }

		/// <summary>
		/// Two filters; which one applies when both or neither are set is decided by the service.
		/// </summary>
		[DataMember(Order = 10)]
		public System.Int32 FilterByNoteId { get; set; }

		[DataMember(Order = 11)]
		public System.Int32 FilterByObjectId { get; set; }

	}

	/// <summary>
	/// ResultNotes is a list even when filtering by a single note id.
	/// </summary>
	[DataContract]
	public class GetNotesResponse
		: IHasResponseStatus {
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }

		[DataMember(Order = 10)]
		public IList<dtoNotes> ResultNotes { get; set; }

	}


	/// <summary>Deletes a note. Requires read permission to the base object.</summary>
	[Description(@"Deletes a note. Requires read permission to the base object.")]
	[Route("/deletenote", Verbs = "POST")]
	[DataContract]
	public class DeleteNote
		: IRequiresDvSession	{
		/// <summary>The token of a logged in user to authenticate the request.</summary>
		[DataMember(Order = 1)]
		public System.Guid SessionGuid { get; set; }

		/// <summary>
		/// Only the note id is sent; permission is checked against the note's base object.
		/// </summary>
		[DataMember(Order = 10)]
		public System.Int32 NoteId { get; set; }

	}

	[DataContract]
	public class DeleteNoteResponse
		: IHasResponseStatus {
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }

	}


	/// <summary>Locks or unlocks a note (deletion not possible except for creator). Requires read permission to the base object.</summary>
	[Description(@"Locks or unlocks a note (deletion not possible except for creator). Requires read permission to the base object.")]
	[Route("/setnotestate", Verbs = "POST")]
	[DataContract]
	public class SetNoteState
		: IRequiresDvSession	{
		/// <summary>The token of a logged in user to authenticate the request.</summary>
		[DataMember(Order = 1)]
		public System.Guid SessionGuid { get; set; }

		/// <summary>
		/// Plain integer state; its meaning is set by the service.
		/// </summary>
		[DataMember(Order = 10)]
		public System.Int32 NewNoteState { get; set; }

		[DataMember(Order = 11)]
		public System.Int32 NoteId { get; set; }

	}

	[DataContract]
	public class SetNoteStateResponse
		: IHasResponseStatus {
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }

	}


	/// <summary>Saves a new/edited note. Requires read permission to the base object</summary>
	[Description(@"Saves a new/edited note. Requires read permission to the base object")]
	[Route("/setnote", Verbs = "POST")]
	[DataContract]
	public class SetNote
		: IRequiresDvSession	{
		/// <summary>The token of a logged in user to authenticate the request.</summary>
		[DataMember(Order = 1)]
		public System.Guid SessionGuid { get; set; }

		/// <summary>
		/// The same call both creates and edits a note.
		/// </summary>
		[DataMember(Order = 10)]
		public dtoNotes NoteToSave { get; set; }

	}

	[DataContract]
	public class SetNoteResponse
		: IHasResponseStatus {
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }

		/// <summary>
		/// Returns the note as saved, so server-set fields can be read back.
		/// </summary>
		[DataMember(Order = 10)]
		public dtoNotes ResultNote { get; set; }

	}


}
