/*
 * Lookup plugin with Init and UnInit. It reports column metadata, returns result rows as
 * string-keyed dictionaries, resolves one row by external reference and counts items.
 */
using System.Collections.Generic;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.LookupPlugin;

namespace cyravik.Contract.Plugins.LookupPlugin
{
	public interface ILookupPlugin
	{
		ILookupPluginHost LookupPluginHost { get; set; }

		IList<dvObjectProperty> GetColumnData();

		IList<Dictionary<string, object>> GetLookupPluginResultSet(GetLookupPluginResultSet request, object activeUserSession = null);

		Dictionary<string, object> GetObjectByReference(string externalReference, object activeUserSession = null);

		/// <summary>
		/// Takes the same request type as GetLookupPluginResultSet; activeUserSession defaults to
		/// null in all three query methods.
		/// </summary>
		int GetTotalItemCount(GetLookupPluginResultSet request, object activeUserSession = null);

		void Init(LookupPluginConfig config, dtoLookuppluginconfiguration definition);

		void UnInit();
	}
}
