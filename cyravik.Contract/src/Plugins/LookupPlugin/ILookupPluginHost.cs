/*
 * Host services for a lookup plugin: a logger, its configuration, and API calls by system
 * reference or by user session.
 */
using cyravik.Contract.Dto;

namespace cyravik.Contract.Plugins.LookupPlugin
{
	public interface ILookupPluginHost
	{
		ILookupPluginLogger Log { get; }

		dtoLookuppluginconfiguration LookupPluginConfiguration { get; }

		object RunApiMethod<TResponse>(object request, int systemReference);

		object RunApiMethod<TResponse>(object request, dtoUsersessions userSession);
	}
}
