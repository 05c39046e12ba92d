using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Runtime.Versioning;
using cyravik.Contract.Common;
using cyravik.Contract.Interfaces;
using cyravik.Contract.Plugins.CloudServiceGatewayPlugin;
using ServiceStack;

//Generated with Version 26.2.2298.9648

namespace cyravik.Contract.Plugins.AuthenticationModulePlugin
{ 
	/// <summary>Retrieves all possible authenticationmodules for given systemreferenceguid and clientype</summary>
	[Description(@"Retrieves all possible authenticationmodules for given systemreferenceguid and clientype")]
	[Route("/admin_getauthenticationusermanagementlist", Verbs = "GET,POST")]
	[DataContract]
	public class Admin_GetAuthenticationUsermanagementList
		: IRequiresDvSession	{
		/// <summary>The token of a logged in user to authenticate the request.</summary>
		[DataMember(Order = 1)]
		public System.Guid SessionGuid { get; set; }

		/// <summary>
		/// Selects which stored authentication configuration the listing is run against.
		/// </summary>
		[DataMember(Order = 10)]
		public Int32 AuthenticationConfigurationId { get; set; }

		/// <summary>
		/// Path, query term and item type narrow the listing; the service decides how an empty
		/// value is treated.
		/// </summary>
		[DataMember(Order = 11)]
		public String Path { get; set; }

		[DataMember(Order = 12)]
		public String QueryTerm { get; set; }

		[DataMember(Order = 13)]
		public cyravik.Contract.Common.dvUsermanagementItemType ItemType { get; set; }

	}

	/// <summary>
	/// Failures come back in ResponseStatus, and ResultList should not be relied on when it reports
	/// an error.
	/// </summary>
	[DataContract]
	public class Admin_GetAuthenticationUsermanagementListResponse
		: IHasResponseStatus {
		[DataMember(Order = 1)]
		public ResponseStatus ResponseStatus { get; set; }

		[DataMember(Order = 10)]
		public IList<cyravik.Contract.Common.dvUsermanagementItem> ResultList { get; set; }

	}


	/// <summary>Class defines a User Attribute</summary>
	[DataContract]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class AuthenticationInformationValue
		: dvObjectProperty	{
		/// <summary>
		/// Orders 70 to 73 continue after the members inherited from dvObjectProperty, so they must
		/// stay clear of the base numbering.
		/// </summary>
		[DataMember(Order = 70)]
		public Boolean Masked { get; set; }

		/// <summary>
		/// A reactivation token and its indicator are separate flags and can be set independently.
		/// </summary>
		[DataMember(Order = 72)]
		public Boolean IsReactivationToken { get; set; }

		[DataMember(Order = 73)]
		public Boolean IsReactivationTokenIndicator { get; set; }

	}


	/// <summary>Class defines a AuthenticationModuleConfigurationFilter - will be used to define filter for AuthenticationConfigurations</summary>
	[DataContract]
	public class AuthenticationModuleConfigurationFilter
	{
		/// <summary>
		/// Values and the class name together form the filter that authentication configurations
		/// are matched against.
		/// </summary>
		[DataMember(Order = 1)]
		public List<AuthenticationInformationValue> Values { get; set; }

		[DataMember(Order = 13)]
		public String AuthenticationModuleClassName { get; set; }

	}


	/// <summary>
	/// Marks a plugin property as a configuration value; AllowMultiple is false, so one per
	/// property.
	/// </summary>
	[DataContract]
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class AuthenticationModuleConfigurationValue
		: dvObjectProperty	{
	}



	/// <summary>Class defines a Authentication config - will be used to store Authentication Properties</summary>
	[DataContract]
	public class AuthenticationModuleConfig
	{

		/// <summary>List of all configuration values we want to to authentication process</summary>
		[DataMember(Order = 1)]
		public List<AuthenticationModuleConfigurationValue> Values { get; set; }

		/// <summary>
		/// Ties the configuration to one system reference.
		/// </summary>
		[DataMember(Order = 2)]
		public Int32 SystemReferenceId { get; set; }

	}


	/// <summary>Class defines a AuthenticationInformation - will be used to verify a given user login</summary>
	[DataContract]
	public class AuthenticationInformation
	{
		/// <summary>List of all authentication values we want to verify</summary>
		[DataMember(Order = 70)]
		public List<AuthenticationInformationValue> Values { get; set; }

		//Indicates the sessionType of the plugin (e.g. NoImportedRights)
		[DataMember(Order = 71)]
		public Int32 SessionType { get; set; }

		/// <summary>
		/// Orders 72 to 75 follow Values and SessionType and must stay unique within this contract.
		/// </summary>
		[DataMember(Order = 72)]
		public String UiCulture { get; set; }
	
		/// <summary>
		/// Carries an existing session token, so the login can relate to a session already open.
		/// </summary>
		[DataMember(Order = 73)]
		public System.Guid SessionGuid { get; set; }

		/// <summary>
		/// When true, an existing session may be ended as part of this login.
		/// </summary>
		[DataMember(Order = 74)]
		public Boolean LogoutExistingSession { get; set; }
	
		[DataMember(Order = 75)]
		public String CallingIpAddress { get; set; }

	}

	/// <summary>
	/// Not a data contract, so it is passed in process rather than over the wire.
	/// </summary>
	public class AuthenticationGroupInformation
	{
		public Int32 GroupId { get; set; }

		public String Groupname { get; set; }

		public List<dvObjectProperty> GroupProperties { get; set; }

		public override string ToString()
		{
			// Returns null when Groupname is unset, so display code must handle an empty label.
			return Groupname;
		}
	}

	/// <summary>
	/// Not a data contract; it is the in-process result a login module hands back.
	/// </summary>
	public class AuthenticationUserLogin
	{
		public String Username { get; set; }

		public Int32 Userid { get; set; }

		/// <summary>
		/// When true, a user missing from the system may be created from this login.
		/// </summary>
		public Boolean CreateUserIfNotFound { get; set; }

		public List<AuthenticationGroupInformation> Groups { get; set; }

		public List<dvObjectProperty> UserProperties { get; set; }

		public override string ToString()
		{
			// Returns null when Username is unset.
			return Username;
		}
	}


	/// <summary>Class defines the authentication module settings</summary>
	[DataContract]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class AuthenticationModuleInfoAttribute
		: Attribute	{
		
		/// <summary>
		/// Parameterless so every setting is given by named property when the attribute is applied.
		/// </summary>
		public AuthenticationModuleInfoAttribute()
		{
		}
		/// <summary>Name of the plugin class</summary>
		[DataMember(Order = 10)]
		public String AuthenticationModuleClass { get; set; }

		/// <summary>Name of the plugin</summary>
		[DataMember(Order = 11)]
		public String AuthenticationModuleName { get; set; }

		/// <summary>Individual description of the plugin</summary>
		[DataMember(Order = 12)]
		public String AuthenticationModuleDescription { get; set; }

	}


	/// <summary>Class defines a Supported client for a secured plugin - will be used to verify a given user login</summary>
	[DataContract]
	public class SupportedClient
	{
		/// <summary>
		/// Per client type it states whether a client-side plugin is required and which one.
		/// </summary>
		[DataMember(Order = 10)]
		public Int32 ClientType { get; set; }

		[DataMember(Order = 11)]
		public Boolean ClientSidePluginNeeded { get; set; }

		[DataMember(Order = 12)]
		public String ClientSidePluginName { get; set; }

	}
}

namespace cyravik.Contract.Plugins.CloudServiceGatewayPlugin
{
	/// <summary>Class defines a CloudServiceGatewayPluginConfig - will be used to retrieve the Configuration Configuration</summary>
	[DataContract]
	public class CloudServiceGatewayPluginConfig
	{
		/// <summary>List of all CloudServiceGateway 2auth configuration configuration values</summary>
		[DataMember(Order = 1)]
		public List<CloudServiceGatewayPluginConfigurationValue> Values { get; set; }
	}

	/// <summary>
	/// Marks a gateway plugin property as a configuration value; one per property.
	/// </summary>
	[DataContract]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple= false)]
	public class CloudServiceGatewayPluginConfigurationValue
		: dvObjectProperty	{
	}



	/// <summary>Class defines the Configuration plugin settings</summary>
	[DataContract]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class CloudServiceGatewayPluginInfoAttribute
		: Attribute	{
		
		/// <summary>
		/// Parameterless so the class, name and description are set as named properties.
		/// </summary>
		public CloudServiceGatewayPluginInfoAttribute()
		{
		}
		/// <summary>Name of the plugin class</summary>
		[DataMember(Order = 10)]
		public String CloudServiceGatewayPluginClass { get; set; }

		/// <summary>Name of the plugin</summary>
		[DataMember(Order = 11)]
		public String CloudServiceGatewayPluginName { get; set; }

		/// <summary>Individual description of the plugin</summary>
		[DataMember(Order = 12)]
		public String CloudServiceGatewayPluginDescription { get; set; }
	}
}

namespace cyravik.Contract.DvRunQuery
{
	/// <summary>
	/// Plain command object, not a data contract; its defaults come only from the constructor.
	/// </summary>
	public class RunQueryCommand
	{
		public RunQueryCommand()
		{
			// Defaults to an ordinary query run unless the caller picks another mode.
			QueryRunMode = RunMode.Query;
			// Starts with an empty dictionary so callers can add parameters without a null check;
			// assigning null later undoes this.
			QueryParameters = new Dictionary<string, string>();
		}

        public RunMode QueryRunMode { get; set; }
		public Dictionary<string, string> QueryParameters { get; set; }
		/// <summary>
		/// Left null until the caller sets it.
		/// </summary>
		public SingleResult QuerySingleResult { get; set; }
		public string ObjectType { get; set; }
        public string FileName { get; set; }
		public string System { get; set; }
	}
}
