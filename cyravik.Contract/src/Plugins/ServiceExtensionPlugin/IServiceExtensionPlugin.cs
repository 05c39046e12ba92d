/*
 * Service extension plugin: a settable host, Init and UnInit, upload routes for each session, and
 * processing of an uploaded file with its cache object.
 */
using System;
using System.Collections.Generic;
using cyravik.Contract.Dto;

namespace cyravik.Contract.Plugins.ServiceExtensionPlugin
{
	public interface IServiceExtensionPlugin
	{
		IServiceExtensionPluginHost ServiceExtensionPluginHost { get; set; }

		/// <summary>
		/// Exposes a Type object rather than an instance.
		/// </summary>
		Type UploadInformationType { get; }

		string WorkingFolder { get; }

		void Init();

		IList<dtoServiceextensionuploadroute> GetUploadRoutesForSession(dtoUsersessions session);

		void UnInit();

		void ProcessUpload(string fileName, ServiceExtensionUploadCacheObject uploadObject);
	}
}
