/*
 * Supplies a single sign-on token as a string.
 */
namespace cyravik.Contract.Plugins.AuthenticationModulePlugin.Windows
{
	public interface ISingleSignOnService
	{
		string GetSSOToken();
	}
}
