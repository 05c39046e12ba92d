using System;

namespace cyravik.AdminContract.Common
{
	/// <summary>
	/// Kind of an installed product, found from its package or its exe name.
	/// </summary>
	public enum dvProductType
	{
		Undefined,
		Server,
		Admin,
		Database,
		AutoProfiler,
		CyraVikServices,
		IndexingService,
		BackgroundTaskHost,
		Installer,
		Logging,
		WebSite,
		API,
		DESKTOP,
		OUTLOOK_ADDIN,
		Full
	}

	/// <summary>
	/// What an installed product is doing; Normal is the idle state.
	/// </summary>
	public enum dvProductState
	{
		Normal,
		Running,
		Starting,
		Stopping,
		OnlineTransition,
		OfflineTransition,
		AdminOperation,
		DbUpdate,
		Deploying,
		Undeploying,
		Upgrading,
		Uninstalling
	}

	public enum dvProductStartType
	{
		Undefined,
		Automatic,
		Manual,
		Disabled
	}

	/// <summary>
	/// Database engine of a product's connection (ConnectionDatabaseEngine in the .dvsettings,
	/// stored by name). none means no engine is configured.
	/// </summary>
	public enum dvDatabaseEngine
	{
		none,
		MSSQL,
		PostgreSQL,
		InterBaseSql
	}

	public enum dvDatabaseAuthentication
	{
		Windows,
		Credential
	}

	/// <summary>
	/// Database kinds a brand allows (combined as flags) and the kind chosen for an installation.
	/// </summary>
	[Flags]
	public enum dvDatabaseType
	{
		MsSql = 1,
		MySql = 2,
		Postgre = 4,
		POSTGRESQL_EMBEDDED = 8,
		POSTGRESQL_SEPARATE = 16
	}

	public enum dvJobType
	{
		Backup,
		LicenseReactivation
	}

	/// <summary>
	/// Expression engine for conditions and default values (SelectedExpressionEvaluator in the
	/// .dvsettings, stored by name). NoEvaluation means not chosen yet; the deprecated Spring flag
	/// then decides.
	/// </summary>
	public enum dvConditionEvaluator
	{
		NoEvaluation,
		SpringNet,
		DynamicExpressoEvaluator,
		InternalEvaluator
	}

	public enum dvFileSystemBrowseMode
	{
		BrowseFolders,
		BrowseFiles
	}

	/// <summary>
	/// Parse mode of a product log: HTML with level filter, or plain text.
	/// </summary>
	public enum DvLogParseMode
	{
		HTML,
		PLAIN
	}

	/// <summary>
	/// Result of a licence check at the licence portal.
	/// </summary>
	public enum dvLicenseStatus
	{
		UNKNOWN,
		Valid,
		Invalid,
		ACTIVE
	}
}
