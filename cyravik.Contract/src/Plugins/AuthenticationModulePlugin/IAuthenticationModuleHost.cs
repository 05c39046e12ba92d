/*
 * Read-only host data for an authentication module: a logger plus its configuration id, system
 * reference, and module name and class.
 */
namespace cyravik.Contract.Plugins.AuthenticationModulePlugin
{
	public interface IAuthenticationModuleHost
	{
		IAuthenticationModuleLogger Log { get; }

		int AuthenticationModuleConfigurationId { get; }

		int Systemreference { get; }

		string Authenticationmodulename { get; }

		string Authenticationmoduleclass { get; }
	}
}
