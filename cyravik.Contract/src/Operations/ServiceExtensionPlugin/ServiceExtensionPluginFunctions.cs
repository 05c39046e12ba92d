/*
 * Declares the ServiceStack messages for uploads to service extensions.
 * GetServiceExtensionUploadRoutes returns the dtoServiceextensionuploadroute entries for the
 * current session. PrepareServiceExtensionUpload posts a route of that same type, together with a
 * free-form UploadInformation string, and gets back an UploadGuid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ServiceStack;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;

namespace cyravik.Contract.Operations.ServiceExtensionPlugin
{
	[Description("Prepares an service extension upload and caches its information.Returns a UploadGuid")]
	[DataContract]
	[Route("/prepareserviceextensionupload", "POST")]
	public class PrepareServiceExtensionUpload : IRequiresDvSession
	{
		[DataMember(Order = 10)]
		public dtoServiceextensionuploadroute Route { get; set; }

		[DataMember(Order = 11)]
		public string UploadInformation { get; set; }

		[DataMember(Order = 1)]
		public Guid SessionGuid { get; set; }
	}

	[DataContract]
	public class PrepareServiceExtensionUploadResponse : IHasResponseStatus
	{
		/// <summary>
		/// UploadGuid is typed as a string, unlike the Guid-typed SessionGuid on the requests.
		/// </summary>
		[DataMember(Order = 10)]
		public string UploadGuid { get; set; }

		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }
	}

	[Description("Retrieves all possible upload endpoints in serviceextensions for the current user session")]
	[DataContract]
	[Route("/getserviceextensionuploadroutes", "GET,POST")]
	public class GetServiceExtensionUploadRoutes : IRequiresDvSession
	{
		[DataMember(Order = 1)]
		public Guid SessionGuid { get; set; }
	}

	[DataContract]
	public class GetServiceExtensionUploadRoutesResponse : IHasResponseStatus
	{
		[DataMember(Order = 10)]
		public IList<dtoServiceextensionuploadroute> RouteList { get; set; }

		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }
	}
}
