/*
 * Two-factor authentication plugin. SupportedRequests and RequestSupported tell which request DTOs
 * it handles. For a given user, session and request, it reports whether it is initialized, builds
 * the properties and validates them. The plugin is also told of failures and successes.
 */
using System;
using System.Collections.Generic;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;

namespace cyravik.Contract.Plugins.TwoFactorAuthenticationPlugin
{
	public interface ITwoFactorAuthenticationPlugin
	{
		ITwoFactorAuthenticationPluginHost TwoFactorAuthenticationPluginHost { get; set; }

		List<Type> SupportedRequests { get; }

		bool Validate(dtoObjectsBase userObject, dtoUsersessions usersession, List<dvObjectProperty> validationProperties, object requestDto, bool initialized);

		bool IsInitializedForUser(dtoObjectsBase userObject, dtoUsersessions userSession, object requestDto);

		/// <summary>
		/// Takes an array of user object ids, the same type that GetInitializedUsers returns.
		/// </summary>
		void UserReset(int[] userObjectIds);

		int[] GetInitializedUsers();

		List<dvObjectProperty> GetTwoFactorAuthenticationProperties(dtoObjectsBase userObject, dtoUsersessions userSession, object requestDto, bool initialized);

		void Init(TwoFactorAuthenticationPluginConfig config, dtoTwofactorauthenticationpluginconfiguration definition);

		void UnInit();

		bool RequestSupported(object requestDto);

		/// <summary>
		/// Receives the remaining retry count as an int, together with the request, the user and
		/// the session.
		/// </summary>
		void AuthenticationFailed(int retriesleft, object requestDto, dtoObjectsBase userObject, dtoUsersessions userSession);

		void AuthenticationSucceeded(object requestDto, dtoObjectsBase userObject, dtoUsersessions userSession);
	}
}
