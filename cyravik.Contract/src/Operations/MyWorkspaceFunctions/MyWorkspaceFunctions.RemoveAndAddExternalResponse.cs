/*
 * Declares the ServiceStack messages for changing a personal workspace. RemoveFromMyWorkspace
 * posts a list of object ids with a user id and session GUID and gets back only a ResponseStatus.
 * AddExternalObjectsToMyWorkspaceResponse returns the added objects as dtoObjectsBase items.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ServiceStack;

namespace cyravik.Contract.Operations.MyWorkspaceFunctions
{
    [Description("Removes objects from the personal workspace")]
	[DataContract]
	[Route("/removefrommyworkspace", "POST")]
    public class RemoveFromMyWorkspace : IRequiresDvSession
    {
	    [DataMember(Order = 10)]
	    public List<int> ObjectIds { get; set; }
		/// <summary>
		/// UserId is an int, so it arrives as 0 when the client leaves it out.
		/// </summary>
		[DataMember(Order = 11)]
	    public int UserId { get; set; }
		[DataMember(Order = 1)]
		public Guid SessionGuid { get; set; }
    }

    [DataContract]
    public class RemoveFromMyWorkspaceResponse : IHasResponseStatus
    {
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }
    }

	[DataContract]
	public class AddExternalObjectsToMyWorkspaceResponse : IHasResponseStatus
	{
		[DataMember(Order = 10)]
		public List<dtoObjectsBase> AddedObjectsList { get; set; }

		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }
	}
}
