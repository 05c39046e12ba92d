/*
 * Pluggable authentication module whose host is assigned through a settable property, with Init
 * and UnInit taking it in and out of use. Capability flags report what the module offers. Login,
 * password change, refresh and reactivation each return an AuthenticationUserLogin. Further
 * methods supply session intervals and user management data.
 */
using System;
using System.Collections.Generic;
using cyravik.Contract.Common;

namespace cyravik.Contract.Plugins.AuthenticationModulePlugin
{
	public interface IAuthenticationModule
	{
		IAuthenticationModuleHost AuthenticationModuleHost { get; set; }

		List<SupportedClient> SupportedClients { get; }

		bool AutoLoginSupported { get; }

		bool CanChangePassword { get; }

		bool ShowInLoginScreen { get; }

		bool RedirectToLoginPage { get; }

		bool UserManagementSupported { get; }

		void Init(AuthenticationModuleConfig configuration);

		void UnInit();

		AuthenticationUserLogin Login(AuthenticationInformation loginInformation);

		AuthenticationUserLogin ChangePassword(AuthenticationInformation changePasswordInformation);

		AuthenticationUserLogin Refresh();

		AuthenticationUserLogin Reactivate(AuthenticationUserLogin reactivationInformation);

		AuthenticationInformation GetAuthenticationInformation(int clientType, string culture);

		bool Logout();

		bool ReactivationSupported(int clientType);

		/// <summary>
		/// Returns a Guid, the same type GetRedirectToLoginPageUri takes as its context.
		/// </summary>
		Guid InitializeOAuthLogin(int clientType, string culture);

		string GetRedirectToLoginPageUri(Guid contextGuid);

		TimeSpan GetSessionExpirationInterval();

		/// <summary>
		/// Returns an int with no unit fixed by the signature, unlike the TimeSpan from
		/// GetSessionExpirationInterval.
		/// </summary>
		int GetSessionDisconnectionInterval();

		/// <summary>
		/// itemType is a flags value, so Group | User (3) can be passed as one argument.
		/// </summary>
		List<dvUsermanagementItem> GetUsermanagementList(string path, string queryTerm, dvUsermanagementItemType itemType);

		List<dvUsermanagementItem> GetUsermanagementPaths(string path);

		dvUsermanagementItem GetUsermanagementItem(string id);
	}
}
