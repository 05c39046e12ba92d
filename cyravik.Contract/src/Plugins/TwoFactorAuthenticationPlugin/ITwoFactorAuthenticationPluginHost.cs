/*
 * Host services for a two-factor plugin: a logger, its configuration, and API calls by system
 * reference or by user session.
 */
using cyravik.Contract.Dto;

namespace cyravik.Contract.Plugins.TwoFactorAuthenticationPlugin
{
	public interface ITwoFactorAuthenticationPluginHost
	{
		ITwoFactorAuthenticationPluginLogger Log { get; }

		dtoTwofactorauthenticationpluginconfiguration TwoFactorAuthenticationPluginConfiguration { get; }

		object RunApiMethod<TResponse>(object request, int systemReference);

		object RunApiMethod<TResponse>(object request, dtoUsersessions userSession);
	}
}
