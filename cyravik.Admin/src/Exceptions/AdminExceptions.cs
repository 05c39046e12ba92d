using cyravik.Admin.Common;
using System.Globalization;

namespace cyravik.Admin.Exceptions
{
    #region LicenseException
    /// <summary>
    /// Every overload except the one taking a ready LocalizedServerMessage ends in the
    /// four-argument constructor. When no resource is passed, MessagesResources.LicenseException is
    /// used.
    /// </summary>
    public class LicenseException : dvBaseApplicationException
    {
        /// <summary>
        /// This goes straight to the base with an already built message, so no culture, method
        /// name, resource or arguments are applied here.
        /// </summary>
        public LicenseException(LocalizedServerMessage message) : base(message)
        {
        }

        /// <summary>
        /// The culture is null and the resource is the default. A MessagesResources value given as
        /// the second argument binds to the (string, MessagesResources) overload instead and is not
        /// taken as a format argument.
        /// </summary>
        public LicenseException(string methodName, params object[] args) : this(null, methodName, MessagesResources.LicenseException, args)
        {
        }

        /// <summary>
        /// Only this short overload and the four-argument one carry a culture. Because args is
        /// omitted, it arrives as an empty array, not null.
        /// </summary>
        public LicenseException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.LicenseException)
        {
        }

        /// <summary>
        /// Both culture and methodName are null, and args is an empty array.
        /// </summary>
        public LicenseException() : this(null, null, MessagesResources.LicenseException)
        {
        }

        /// <summary>
        /// The culture is null and args is an empty array.
        /// </summary>
        public LicenseException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        /// <summary>
        /// This is the four-argument form with a null culture.
        /// </summary>
        public LicenseException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        /// <summary>
        /// args is null only if a caller passes a null array explicitly. Omitting it gives an empty
        /// array.
        /// </summary>
        public LicenseException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region CheckServiceAccountException
    /// <summary>
    /// The default resource is MessagesResources.CheckServiceAccountException_CreateUser, not a
    /// resource named after the class. Any other message needs one of the overloads taking a
    /// MessagesResources.
    /// </summary>
    public class CheckServiceAccountException : dvBaseApplicationException
    {
        public CheckServiceAccountException(LocalizedServerMessage message) : base(message)
        {
        }

        /// <summary>
        /// These args always go with the CreateUser resource. To pair them with another resource,
        /// use the three-argument overload.
        /// </summary>
        public CheckServiceAccountException(string methodName, params object[] args) : this(null, methodName, MessagesResources.CheckServiceAccountException_CreateUser, args)
        {
        }

        public CheckServiceAccountException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.CheckServiceAccountException_CreateUser)
        {
        }

        public CheckServiceAccountException() : this(null, null, MessagesResources.CheckServiceAccountException_CreateUser)
        {
        }

        public CheckServiceAccountException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public CheckServiceAccountException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public CheckServiceAccountException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region ConfigurationNotFoundException
    /// <summary>
    /// The default resource is MessagesResources.ConfigurationNotFoundException. All overloads but
    /// the first end in the four-argument constructor.
    /// </summary>
    public class ConfigurationNotFoundException : dvBaseApplicationException
    {
        public ConfigurationNotFoundException(LocalizedServerMessage message) : base(message)
        {
        }

        public ConfigurationNotFoundException(string methodName, params object[] args) : this(null, methodName, MessagesResources.ConfigurationNotFoundException, args)
        {
        }

        /// <summary>
        /// This is the only short overload that passes a culture. The others pass null.
        /// </summary>
        public ConfigurationNotFoundException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.ConfigurationNotFoundException)
        {
        }

        public ConfigurationNotFoundException() : this(null, null, MessagesResources.ConfigurationNotFoundException)
        {
        }

        public ConfigurationNotFoundException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public ConfigurationNotFoundException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public ConfigurationNotFoundException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region DatabaseConnectionException
    /// <summary>
    /// The default resource is MessagesResources.DatabaseConnectionException. Apart from the
    /// message overload, every constructor reaches the four-argument one.
    /// </summary>
    public class DatabaseConnectionException : dvBaseApplicationException
    {
        public DatabaseConnectionException(LocalizedServerMessage message) : base(message)
        {
        }

        public DatabaseConnectionException(string methodName, params object[] args) : this(null, methodName, MessagesResources.DatabaseConnectionException, args)
        {
        }

        public DatabaseConnectionException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.DatabaseConnectionException)
        {
        }

        /// <summary>
        /// No method name, culture or arguments are set. args is an empty array.
        /// </summary>
        public DatabaseConnectionException() : this(null, null, MessagesResources.DatabaseConnectionException)
        {
        }

        public DatabaseConnectionException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public DatabaseConnectionException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public DatabaseConnectionException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region DatabaseUpgradeValidationException
    /// <summary>
    /// The default resource is MessagesResources.DatabaseUpgradeValidationException, used by every
    /// overload that takes no resource.
    /// </summary>
    public class DatabaseUpgradeValidationException : dvBaseApplicationException
    {
        public DatabaseUpgradeValidationException(LocalizedServerMessage message) : base(message)
        {
        }

        /// <summary>
        /// A MessagesResources as the second argument selects the resource overload instead of
        /// becoming an entry in args.
        /// </summary>
        public DatabaseUpgradeValidationException(string methodName, params object[] args) : this(null, methodName, MessagesResources.DatabaseUpgradeValidationException, args)
        {
        }

        public DatabaseUpgradeValidationException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.DatabaseUpgradeValidationException)
        {
        }

        public DatabaseUpgradeValidationException() : this(null, null, MessagesResources.DatabaseUpgradeValidationException)
        {
        }

        public DatabaseUpgradeValidationException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public DatabaseUpgradeValidationException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public DatabaseUpgradeValidationException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region DoublePortUsageException
    /// <summary>
    /// The default resource is MessagesResources.DoublePortUsageException. The constructors chain
    /// exactly as in LicenseException.
    /// </summary>
    public class DoublePortUsageException : dvBaseApplicationException
    {
        /// <summary>
        /// The message is passed on unchanged. No default resource applies.
        /// </summary>
        public DoublePortUsageException(LocalizedServerMessage message) : base(message)
        {
        }

        public DoublePortUsageException(string methodName, params object[] args) : this(null, methodName, MessagesResources.DoublePortUsageException, args)
        {
        }

        public DoublePortUsageException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.DoublePortUsageException)
        {
        }

        public DoublePortUsageException() : this(null, null, MessagesResources.DoublePortUsageException)
        {
        }

        public DoublePortUsageException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public DoublePortUsageException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public DoublePortUsageException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region FolderNotFoundException
    /// <summary>
    /// The default resource is MessagesResources.FolderNotFoundException. Every other overload
    /// funnels into the four-argument constructor.
    /// </summary>
    public class FolderNotFoundException : dvBaseApplicationException
    {
        public FolderNotFoundException(LocalizedServerMessage message) : base(message)
        {
        }

        public FolderNotFoundException(string methodName, params object[] args) : this(null, methodName, MessagesResources.FolderNotFoundException, args)
        {
        }

        public FolderNotFoundException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.FolderNotFoundException)
        {
        }

        public FolderNotFoundException() : this(null, null, MessagesResources.FolderNotFoundException)
        {
        }

        public FolderNotFoundException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        /// <summary>
        /// Same as the four-argument form with a null culture.
        /// </summary>
        public FolderNotFoundException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public FolderNotFoundException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region HttpAliasException
    /// <summary>
    /// The default resource is MessagesResources.HttpAliasException_Duplicate, so an exception
    /// built without a resource always carries the duplicate message.
    /// </summary>
    public class HttpAliasException : dvBaseApplicationException
    {
        public HttpAliasException(LocalizedServerMessage message) : base(message)
        {
        }

        public HttpAliasException(string methodName, params object[] args) : this(null, methodName, MessagesResources.HttpAliasException_Duplicate, args)
        {
        }

        public HttpAliasException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.HttpAliasException_Duplicate)
        {
        }

        public HttpAliasException() : this(null, null, MessagesResources.HttpAliasException_Duplicate)
        {
        }

        public HttpAliasException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public HttpAliasException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public HttpAliasException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region IncompatiblePackageException
    /// <summary>
    /// The default resource is MessagesResources.IncompatiblePackageException. The chaining matches
    /// the other classes in this file.
    /// </summary>
    public class IncompatiblePackageException : dvBaseApplicationException
    {
        public IncompatiblePackageException(LocalizedServerMessage message) : base(message)
        {
        }

        public IncompatiblePackageException(string methodName, params object[] args) : this(null, methodName, MessagesResources.IncompatiblePackageException, args)
        {
        }

        /// <summary>
        /// The culture is kept, and args is an empty array.
        /// </summary>
        public IncompatiblePackageException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.IncompatiblePackageException)
        {
        }

        public IncompatiblePackageException() : this(null, null, MessagesResources.IncompatiblePackageException)
        {
        }

        public IncompatiblePackageException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public IncompatiblePackageException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public IncompatiblePackageException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region InstallationValidationException
    /// <summary>
    /// The default resource is MessagesResources.InstallationValidationException for every overload
    /// without a resource.
    /// </summary>
    public class InstallationValidationException : dvBaseApplicationException
    {
        public InstallationValidationException(LocalizedServerMessage message) : base(message)
        {
        }

        /// <summary>
        /// Any args are passed on with the default resource and a null culture.
        /// </summary>
        public InstallationValidationException(string methodName, params object[] args) : this(null, methodName, MessagesResources.InstallationValidationException, args)
        {
        }

        public InstallationValidationException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.InstallationValidationException)
        {
        }

        public InstallationValidationException() : this(null, null, MessagesResources.InstallationValidationException)
        {
        }

        public InstallationValidationException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public InstallationValidationException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public InstallationValidationException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region InvalidCertificateFileException
    /// <summary>
    /// The default resource is MessagesResources.InvalidCertificateFileException. All but the
    /// message overload end in the four-argument constructor.
    /// </summary>
    public class InvalidCertificateFileException : dvBaseApplicationException
    {
        public InvalidCertificateFileException(LocalizedServerMessage message) : base(message)
        {
        }

        public InvalidCertificateFileException(string methodName, params object[] args) : this(null, methodName, MessagesResources.InvalidCertificateFileException, args)
        {
        }

        public InvalidCertificateFileException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.InvalidCertificateFileException)
        {
        }

        public InvalidCertificateFileException() : this(null, null, MessagesResources.InvalidCertificateFileException)
        {
        }

        /// <summary>
        /// The resource given replaces the default. args is an empty array.
        /// </summary>
        public InvalidCertificateFileException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public InvalidCertificateFileException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public InvalidCertificateFileException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region InvalidConfigurationException
    /// <summary>
    /// The default resource is MessagesResources.InvalidConfigurationException. The constructors
    /// chain as in LicenseException.
    /// </summary>
    public class InvalidConfigurationException : dvBaseApplicationException
    {
        public InvalidConfigurationException(LocalizedServerMessage message) : base(message)
        {
        }

        public InvalidConfigurationException(string methodName, params object[] args) : this(null, methodName, MessagesResources.InvalidConfigurationException, args)
        {
        }

        public InvalidConfigurationException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.InvalidConfigurationException)
        {
        }

        /// <summary>
        /// Every value is a default: null culture, null method name, empty args.
        /// </summary>
        public InvalidConfigurationException() : this(null, null, MessagesResources.InvalidConfigurationException)
        {
        }

        public InvalidConfigurationException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public InvalidConfigurationException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public InvalidConfigurationException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region InvalidUserLoginException
    /// <summary>
    /// The default resource is MessagesResources.InvalidUserLoginException, used when no resource
    /// is passed.
    /// </summary>
    public class InvalidUserLoginException : dvBaseApplicationException
    {
        public InvalidUserLoginException(LocalizedServerMessage message) : base(message)
        {
        }

        public InvalidUserLoginException(string methodName, params object[] args) : this(null, methodName, MessagesResources.InvalidUserLoginException, args)
        {
        }

        /// <summary>
        /// The only short overload with a culture. No args are passed.
        /// </summary>
        public InvalidUserLoginException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.InvalidUserLoginException)
        {
        }

        public InvalidUserLoginException() : this(null, null, MessagesResources.InvalidUserLoginException)
        {
        }

        public InvalidUserLoginException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public InvalidUserLoginException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public InvalidUserLoginException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region LicenseActivationException
    /// <summary>
    /// The default resource is MessagesResources.LicenseActivationException_ActivationError, not a
    /// resource named after the class.
    /// </summary>
    public class LicenseActivationException : dvBaseApplicationException
    {
        public LicenseActivationException(LocalizedServerMessage message) : base(message)
        {
        }

        /// <summary>
        /// These args always go with the ActivationError resource.
        /// </summary>
        public LicenseActivationException(string methodName, params object[] args) : this(null, methodName, MessagesResources.LicenseActivationException_ActivationError, args)
        {
        }

        public LicenseActivationException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.LicenseActivationException_ActivationError)
        {
        }

        public LicenseActivationException() : this(null, null, MessagesResources.LicenseActivationException_ActivationError)
        {
        }

        public LicenseActivationException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public LicenseActivationException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public LicenseActivationException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region LicenseActivationNeedsNewLicenseException
    /// <summary>
    /// The default resource is
    /// MessagesResources.LicenseActivationNeedsNewLicenseException_NeedsNewLicense. It is a
    /// separate type with its own default, not a subclass of LicenseActivationException.
    /// </summary>
    public class LicenseActivationNeedsNewLicenseException : dvBaseApplicationException
    {
        public LicenseActivationNeedsNewLicenseException(LocalizedServerMessage message) : base(message)
        {
        }

        public LicenseActivationNeedsNewLicenseException(string methodName, params object[] args) : this(null, methodName, MessagesResources.LicenseActivationNeedsNewLicenseException_NeedsNewLicense, args)
        {
        }

        public LicenseActivationNeedsNewLicenseException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.LicenseActivationNeedsNewLicenseException_NeedsNewLicense)
        {
        }

        /// <summary>
        /// No culture, method name or args. args is an empty array.
        /// </summary>
        public LicenseActivationNeedsNewLicenseException() : this(null, null, MessagesResources.LicenseActivationNeedsNewLicenseException_NeedsNewLicense)
        {
        }

        public LicenseActivationNeedsNewLicenseException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public LicenseActivationNeedsNewLicenseException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public LicenseActivationNeedsNewLicenseException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region LicenseDuplicateException
    /// <summary>
    /// The default resource is MessagesResources.LicenseDuplicateException_Duplicate. Other
    /// messages need an overload taking a MessagesResources.
    /// </summary>
    public class LicenseDuplicateException : dvBaseApplicationException
    {
        public LicenseDuplicateException(LocalizedServerMessage message) : base(message)
        {
        }

        public LicenseDuplicateException(string methodName, params object[] args) : this(null, methodName, MessagesResources.LicenseDuplicateException_Duplicate, args)
        {
        }

        public LicenseDuplicateException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.LicenseDuplicateException_Duplicate)
        {
        }

        public LicenseDuplicateException() : this(null, null, MessagesResources.LicenseDuplicateException_Duplicate)
        {
        }

        public LicenseDuplicateException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        /// <summary>
        /// A null culture with an explicit resource and args.
        /// </summary>
        public LicenseDuplicateException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public LicenseDuplicateException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region LicenseInvalidException
    /// <summary>
    /// The default resource is MessagesResources.LicenseInvalidException. The chaining matches the
    /// rest of this file.
    /// </summary>
    public class LicenseInvalidException : dvBaseApplicationException
    {
        public LicenseInvalidException(LocalizedServerMessage message) : base(message)
        {
        }

        /// <summary>
        /// The second argument is read as a format argument unless it is a MessagesResources.
        /// </summary>
        public LicenseInvalidException(string methodName, params object[] args) : this(null, methodName, MessagesResources.LicenseInvalidException, args)
        {
        }

        public LicenseInvalidException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.LicenseInvalidException)
        {
        }

        public LicenseInvalidException() : this(null, null, MessagesResources.LicenseInvalidException)
        {
        }

        public LicenseInvalidException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public LicenseInvalidException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public LicenseInvalidException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region LicenseNotFoundException
    /// <summary>
    /// The default resource is MessagesResources.LicenseNotFoundException. All but the message
    /// overload reach the four-argument constructor.
    /// </summary>
    public class LicenseNotFoundException : dvBaseApplicationException
    {
        public LicenseNotFoundException(LocalizedServerMessage message) : base(message)
        {
        }

        public LicenseNotFoundException(string methodName, params object[] args) : this(null, methodName, MessagesResources.LicenseNotFoundException, args)
        {
        }

        /// <summary>
        /// The culture is kept, and args is an empty array.
        /// </summary>
        public LicenseNotFoundException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.LicenseNotFoundException)
        {
        }

        public LicenseNotFoundException() : this(null, null, MessagesResources.LicenseNotFoundException)
        {
        }

        public LicenseNotFoundException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public LicenseNotFoundException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public LicenseNotFoundException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region LicenseUploadException
    /// <summary>
    /// The default resource is MessagesResources.LicenseUploadException for every overload without
    /// a resource.
    /// </summary>
    public class LicenseUploadException : dvBaseApplicationException
    {
        public LicenseUploadException(LocalizedServerMessage message) : base(message)
        {
        }

        public LicenseUploadException(string methodName, params object[] args) : this(null, methodName, MessagesResources.LicenseUploadException, args)
        {
        }

        public LicenseUploadException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.LicenseUploadException)
        {
        }

        public LicenseUploadException() : this(null, null, MessagesResources.LicenseUploadException)
        {
        }

        /// <summary>
        /// The resource replaces the default. The culture is null.
        /// </summary>
        public LicenseUploadException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public LicenseUploadException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public LicenseUploadException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region LogException
    /// <summary>
    /// The default resource is MessagesResources.LogException. The constructors chain as in
    /// LicenseException.
    /// </summary>
    public class LogException : dvBaseApplicationException
    {
        public LogException(LocalizedServerMessage message) : base(message)
        {
        }

        public LogException(string methodName, params object[] args) : this(null, methodName, MessagesResources.LogException, args)
        {
        }

        public LogException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.LogException)
        {
        }

        /// <summary>
        /// Null culture, null method name and an empty args array.
        /// </summary>
        public LogException() : this(null, null, MessagesResources.LogException)
        {
        }

        public LogException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public LogException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public LogException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region MaintenanceException
    /// <summary>
    /// The default resource is MessagesResources.MaintenanceException when none is passed.
    /// </summary>
    public class MaintenanceException : dvBaseApplicationException
    {
        public MaintenanceException(LocalizedServerMessage message) : base(message)
        {
        }

        /// <summary>
        /// args go with the default resource. To use another resource, use the three-argument
        /// overload.
        /// </summary>
        public MaintenanceException(string methodName, params object[] args) : this(null, methodName, MessagesResources.MaintenanceException, args)
        {
        }

        public MaintenanceException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.MaintenanceException)
        {
        }

        public MaintenanceException() : this(null, null, MessagesResources.MaintenanceException)
        {
        }

        public MaintenanceException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public MaintenanceException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public MaintenanceException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region OperationNotSupportedException
    /// <summary>
    /// The default resource is MessagesResources.OperationNotSupportedException. Every constructor
    /// but the first ends in the four-argument one.
    /// </summary>
    public class OperationNotSupportedException : dvBaseApplicationException
    {
        public OperationNotSupportedException(LocalizedServerMessage message) : base(message)
        {
        }

        public OperationNotSupportedException(string methodName, params object[] args) : this(null, methodName, MessagesResources.OperationNotSupportedException, args)
        {
        }

        /// <summary>
        /// The only short overload that carries a culture.
        /// </summary>
        public OperationNotSupportedException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.OperationNotSupportedException)
        {
        }

        public OperationNotSupportedException() : this(null, null, MessagesResources.OperationNotSupportedException)
        {
        }

        public OperationNotSupportedException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public OperationNotSupportedException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public OperationNotSupportedException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region PackageNotAvailableException
    /// <summary>
    /// The default resource is MessagesResources.PackageNotAvailableException. The chaining matches
    /// the other classes here.
    /// </summary>
    public class PackageNotAvailableException : dvBaseApplicationException
    {
        public PackageNotAvailableException(LocalizedServerMessage message) : base(message)
        {
        }

        public PackageNotAvailableException(string methodName, params object[] args) : this(null, methodName, MessagesResources.PackageNotAvailableException, args)
        {
        }

        public PackageNotAvailableException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.PackageNotAvailableException)
        {
        }

        public PackageNotAvailableException() : this(null, null, MessagesResources.PackageNotAvailableException)
        {
        }

        /// <summary>
        /// The given resource replaces the default, and args is empty.
        /// </summary>
        public PackageNotAvailableException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public PackageNotAvailableException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public PackageNotAvailableException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region ProductNotFoundException
    /// <summary>
    /// The default resource is MessagesResources.ProductNotFoundException, used by every overload
    /// without a resource.
    /// </summary>
    public class ProductNotFoundException : dvBaseApplicationException
    {
        public ProductNotFoundException(LocalizedServerMessage message) : base(message)
        {
        }

        /// <summary>
        /// A MessagesResources in second place selects the resource overload instead.
        /// </summary>
        public ProductNotFoundException(string methodName, params object[] args) : this(null, methodName, MessagesResources.ProductNotFoundException, args)
        {
        }

        public ProductNotFoundException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.ProductNotFoundException)
        {
        }

        public ProductNotFoundException() : this(null, null, MessagesResources.ProductNotFoundException)
        {
        }

        public ProductNotFoundException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public ProductNotFoundException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public ProductNotFoundException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region ProductNotUpgradeableException
    /// <summary>
    /// The default resource is MessagesResources.ProductNotUpgradeableException. The constructors
    /// chain as in LicenseException.
    /// </summary>
    public class ProductNotUpgradeableException : dvBaseApplicationException
    {
        /// <summary>
        /// The message is passed on as built. No resource, culture or args are added.
        /// </summary>
        public ProductNotUpgradeableException(LocalizedServerMessage message) : base(message)
        {
        }

        public ProductNotUpgradeableException(string methodName, params object[] args) : this(null, methodName, MessagesResources.ProductNotUpgradeableException, args)
        {
        }

        public ProductNotUpgradeableException(CultureInfo culture, string methodName) : this(culture, methodName, MessagesResources.ProductNotUpgradeableException)
        {
        }

        public ProductNotUpgradeableException() : this(null, null, MessagesResources.ProductNotUpgradeableException)
        {
        }

        public ProductNotUpgradeableException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public ProductNotUpgradeableException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public ProductNotUpgradeableException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

}
