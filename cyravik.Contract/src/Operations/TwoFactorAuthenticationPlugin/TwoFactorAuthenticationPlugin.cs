/*
 * Declares the ServiceStack messages for configuring two-factor authentication plugins and for the
 * client-side two-factor exchange. The admin region lists plugins and configurations, reads and
 * writes a configuration's property list, deletes or resets configurations, and lists the users
 * registered to one configuration. Each admin request carries a SessionGuid at Order 1. The
 * client-region requests do not implement IRequiresDvSession and carry no SessionGuid; they carry
 * a TwoFactorToken instead. Get2FAResponseRequest adds a RequestToken, and Validate2FARequest adds
 * dvObjectProperty values. Every request is paired by name with a Response class that holds
 * ResponseStatus at Order 1.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using cyravik.Contract.Plugins.TwoFactorAuthenticationPlugin;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ServiceStack;

namespace cyravik.Contract.Operations.TwoFactorAuthenticationPlugin
{
	#region Admin Functions
	// Backend Management functions

	[Description("Retrieves all possible two factor authentication plugin configurations for given systemreferenceguid")]
	[DataContract]
	[Route("/admin_gettwofactorauthenticationpluginconfigurations", "GET,POST")]
	public class Admin_GetTwoFactorAuthenticationPluginConfigurations : IRequiresDvSession
	{
		/// <summary>
		/// This is the only filter on the request; an omitted value arrives as 0 because int cannot
		/// be null.
		/// </summary>
		[DataMember(Order = 10)]
		public int RegisteredSystem { get; set; }

		[DataMember(Order = 1)]
		public Guid SessionGuid { get; set; }
	}

	[DataContract]
	public class Admin_GetTwoFactorAuthenticationPluginConfigurationsResponse : IHasResponseStatus
	{
		[DataMember(Order = 10)]
		public IList<dtoTwofactorauthenticationpluginconfiguration> ResultList { get; set; }

		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }
	}

	[Description("Gets a list of all users registered to the specific plugin configuration")]
	[DataContract]
	[Route("/admin_gettwofactorauthenticationpluginconfigurationusers", "GET,POST")]
	public class Admin_GetTwoFactorAuthenticationPluginConfigurationUsers : IRequiresDvSession
	{
		[DataMember(Order = 1)]
		public Guid SessionGuid { get; set; }

		/// <summary>
		/// SessionGuid is declared before this member here, but the Order values, not the
		/// declaration order, set the position on the wire.
		/// </summary>
		[DataMember(Order = 10)]
		public int TwoFactorAuthenticationPluginConfigurationId { get; set; }
	}

	[DataContract]
	public class Admin_GetTwoFactorAuthenticationPluginConfigurationUsersResponse : IHasResponseStatus
	{
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }

		/// <summary>
		/// Users come back as dtoObjectsBase items behind ResponseStatus at Order 2; this response
		/// uses a List rather than an IList.
		/// </summary>
		[DataMember(Order = 2)]
		public List<dtoObjectsBase> ResultList { get; set; }
	}

	[Description("Gets a list of all avaiable teo factor authentication plugins ")]
	[DataContract]
	[Route("/admin_gettwofactorauthenticationplugins", "GET,POST")]
	public class Admin_GetTwoFactorAuthenticationPlugins : IRequiresDvSession
	{
		[DataMember(Order = 1)]
		public Guid SessionGuid
		{
			get; set;
		}
	}

	[DataContract]
	public class Admin_GetTwoFactorAuthenticationPluginsResponse : IHasResponseStatus
	{
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus
		{
			get; set;
		}

		[DataMember(Order = 2)]
		public List<dtoTwofactorauthenticationplugin> ResultList
		{
			get; set;
		}
	}




	[Description("Gets an configuration of an two factor authentication plugin instance")]
	[DataContract]
	[Route("/admin_gettwofactorauthenticationpluginconfigurationproperties", "GET,POST")]
	public class Admin_GetTwoFactorAuthenticationPluginConfigurationProperties : IRequiresDvSession
	{
		/// <summary>
		/// The plugin is identified here by a name, a class string and an int Systemreference,
		/// whereas the set request below identifies it through a
		/// dtoTwofactorauthenticationpluginconfiguration record.
		/// </summary>
		[DataMember(Order = 10)]
		public string TwoFactorAuthenticationPluginName { get; set; }

		[DataMember(Order = 11)]
		public int Systemreference { get; set; }

		[DataMember(Order = 11)]
		public string TwoFactorAuthenticationPluginClass { get; set; }

		[DataMember(Order = 1)]
		public Guid SessionGuid { get; set; }
	}

	[DataContract]
	public class Admin_GetTwoFactorAuthenticationPluginConfigurationPropertiesResponse : IHasResponseStatus
	{
		/// <summary>
		/// The items are TwoFactorAuthenticationPluginConfigurationValue, the same element type
		/// that Admin_SetTwoFactorAuthenticationPluginConfiguration accepts, so a list read here
		/// has the right shape to be posted back.
		/// </summary>
		[DataMember(Order = 10)]
		public IList<TwoFactorAuthenticationPluginConfigurationValue> ConfigurationPropertyList { get; set; }

		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }
	}

	[Description("Sets or creates a new instance of an two factor authentication plugin with the given configuration")]
	[DataContract]
	[Route("/admin_settwofactorauthenticationpluginconfiguration", "POST")]
	public class Admin_SetTwoFactorAuthenticationPluginConfiguration : IRequiresDvSession
	{
		/// <summary>
		/// The configuration record and its property values travel as two separate members. The
		/// response returns only a status, so the stored result has to be read back with the get
		/// operations.
		/// </summary>
		[DataMember(Order = 10)]
		public dtoTwofactorauthenticationpluginconfiguration TwoFactorAuthenticationPluginConfiguration { get; set; }

		[DataMember(Order = 11)]
		public IList<TwoFactorAuthenticationPluginConfigurationValue> ConfigurationPropertyList { get; set; }

		[DataMember(Order = 1)]
		public Guid SessionGuid { get; set; }
	}

	[DataContract]
	public class Admin_SetTwoFactorAuthenticationPluginConfigurationResponse : IHasResponseStatus
	{
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }
	}

	[Description("Deletes an instance of an TwoFactorAuthentication plugin with the given TwoFactorAuthenticationPluginConfigurationId and unloads it")]
	[DataContract]
	[Route("/admin_deletetwofactorauthenticationpluginconfiguration", "POST")]
	public class Admin_DeleteTwoFactorAuthenticationPluginConfiguration : IRequiresDvSession
	{
		/// <summary>
		/// Although its name is singular, this member is a List&lt;int&gt;, so one call can name
		/// several configurations.
		/// </summary>
		[DataMember(Order = 10)]
		public List<int> TwoFactorAuthenticationPluginConfigurationId { get; set; }

		[DataMember(Order = 1)]
		public Guid SessionGuid { get; set; }
	}

	[DataContract]
	public class Admin_DeleteTwoFactorAuthenticationPluginConfigurationResponse : IHasResponseStatus
	{
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }
	}

	[Description("Resets two factor initialisations for user or the whole plugin instance")]
	[DataContract]
	[Route("/admin_resettwofactorauthenticationpluginconfiguration", "POST")]
	public class Admin_ResetTwoFactorAuthenticationPluginConfiguration : IRequiresDvSession
	{
		[DataMember(Order = 10)]
		public int ConfigurationId { get; set; }

		/// <summary>
		/// ResetUserObjectIds and ResetAllUsers are separate fields, and ResetAllUsers is false
		/// when omitted; the contract does not state which one applies when both are set.
		/// </summary>
		[DataMember(Order = 11)]
		public int[] ResetUserObjectIds { get; set; }

		[DataMember(Order = 12)]
		public bool ResetAllUsers { get; set; }

		[DataMember(Order = 1)]
		public Guid SessionGuid { get; set; }
	}

	[DataContract]
	public class Admin_ResetTwoFactorAuthenticationPluginConfigurationResponse : IHasResponseStatus
	{
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }
	}

	#endregion

	#region Client Functions


	[Description("Validates a request for which an extra authentication is needed")]
	[DataContract]
	[Route("/get2fainformation", "GET,POST")]
	public class Get2FAInformation
    {
		/// <summary>
		/// The token is the only member and sits at Order 11, so it is all this request carries to
		/// identify the pending two-factor request.
		/// </summary>
		[DataMember(Order = 11)]
		public string TwoFactorToken { get; set; }
    }

	[DataContract]
	public class Get2FAInformationResponse : IHasResponseStatus
	{
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }

		/// <summary>
		/// The information is a list of dvObjectProperty values, the same type that
		/// Validate2FARequest sends back as ValidationInformation.
		/// </summary>
		[DataMember(Order = 10)]
		public List<dvObjectProperty> Information { get; set; }
	}

	[Description("Gets a by a two factor authentication validated request from the server")]
	[DataContract]
	[Route("/get2faresponse", "GET,POST")]
	public class Get2FAResponseRequest
	{
		[DataMember(Order = 11)]
		public string TwoFactorToken { get; set; }

		/// <summary>
		/// RequestToken travels alongside TwoFactorToken, while the paired response carries nothing
		/// but ResponseStatus.
		/// </summary>
		[DataMember(Order = 12)]
		public string RequestToken { get; set; }
	}

	[DataContract]
	public class Get2FAResponseRequestResponse : IHasResponseStatus
	{
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }
	}

	[Description("Validates a request for which an extra authentication is needed")]
	[DataContract]
	[Route("/validate2farequest", "POST")]
	public class Validate2FARequest
    {
		[DataMember(Order = 11)]
		public string TwoFactorToken { get; set; }

		[DataMember(Order = 12)]
		public List<dvObjectProperty> ValidationInformation { get; set; }
	}

	[DataContract]
	public class Validate2FARequestResponse : IHasResponseStatus
	{
		/// <summary>
		/// This response carries only ResponseStatus, with no payload.
		/// </summary>
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }
	}
	#endregion
}
