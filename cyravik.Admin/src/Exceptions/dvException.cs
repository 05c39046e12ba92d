/*
 * Defines a family of exceptions whose message text comes from LocalizedMessageHelper.GetMessage,
 * looked up by culture, method name, resource key and format arguments. The abstract base does the
 * lookup, keeps those inputs together with the full LocalizedServerMessage, and exposes them as
 * read-only properties. Each derived class only adds constructor overloads. These fill in the
 * class's own default resource key and chain either to the base lookup or to the base constructor
 * that takes an already built LocalizedServerMessage.
 */
using cyravik.Admin.Common;
using System;
using System.Globalization;

namespace cyravik.Admin.Exceptions
{
    #region dvBaseApplicationException
    /// <summary>
    /// dv Admin Exception base
    /// </summary>
    public abstract class dvBaseApplicationException : Exception
    {
        /// <summary>
        /// The defaults below are what the properties return after the LocalizedServerMessage
        /// constructor, which assigns none of these fields.
        /// </summary>
        private MessagesResources _resource = MessagesResources.Empty;
        private object[] _args = null;
        private string _methodName = "general";
        /// <summary>
        /// Fallback culture, built from LCID 127, used when the lookup constructor receives a null
        /// culture.
        /// </summary>
        private CultureInfo _culture = new CultureInfo(127);
        private LocalizedServerMessage _localizedServerMessage = null;

        /// <summary>
        /// The base message comes from the lookup with the raw arguments, so a null culture or
        /// method name reaches GetMessage as null; the fallbacks below only affect the stored
        /// properties.
        /// </summary>
        public dvBaseApplicationException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(LocalizedMessageHelper.GetMessage(culture, methodName, resource, args).LocalizedMessage)
        {
            // The same lookup runs again here because a value computed in the base initializer
            // cannot be kept in a field; this copy backs the LocalizedServerMessage property.
            _localizedServerMessage = LocalizedMessageHelper.GetMessage(culture, methodName, resource, args);
            // A null culture falls back to the culture built from LCID 127 and a null method name
            // to "general". Args has no real fallback, since _args starts as null, so Args is null
            // only when null is passed explicitly.
            _culture = culture ?? new CultureInfo(127);
            _methodName = methodName ?? _methodName;
            _resource = resource;
            _args = args ?? _args;
        }

        /// <summary>
        /// Only the exception message is set here. Resource stays Empty, Args null, Method
        /// "general" and Culture the default, and the LocalizedServerMessage property returns null
        /// rather than the passed message.
        /// </summary>
        public dvBaseApplicationException(LocalizedServerMessage message) : base(message.LocalizedMessage)
        {
        }

        public MessagesResources Resource { get { return _resource; } }
        public object[] Args { get { return _args; } }
        public string Method { get { return _methodName; } }
        public CultureInfo Culture { get { return _culture; } }

        public LocalizedServerMessage LocalizedServerMessage { get { return _localizedServerMessage; } }

    }
    #endregion

    #region AnotherOperationInProgressException

    /// <summary>
    /// This exception indictates that a backup or restore operation is in progress.
    /// </summary>
    public class AnotherOperationInProgressException : dvBaseApplicationException
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message"></param>
        public AnotherOperationInProgressException(LocalizedServerMessage message) : base(message)
        {
        }

        public AnotherOperationInProgressException(string methodName, params object[] args) : this(null, null, MessagesResources.AnotherOperationInProgressException, args)
        {
        }

        public AnotherOperationInProgressException(CultureInfo culture, string methodName) : this(null, methodName, MessagesResources.AnotherOperationInProgressException)
        {
        }

        /// <summary>
        /// Chains to the four-argument constructor with a null culture, a null method name and an
        /// empty argument array, so Method reports "general" and Args is empty.
        /// </summary>
        public AnotherOperationInProgressException() : this(null, null, MessagesResources.AnotherOperationInProgressException)
        {
        }

        /// <summary>
        /// Lets a caller raise this exception type with a different resource key; the culture is
        /// null, so the stored Culture is the fallback.
        /// </summary>
        public AnotherOperationInProgressException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public AnotherOperationInProgressException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        /// <summary>
        /// Every lookup overload of this class funnels into this one, and it is the only one that
        /// calls the base lookup constructor.
        /// </summary>
        public AnotherOperationInProgressException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region CannotRemoveGlobalAdministratorException
    /// <summary>
    /// This exception indicates that the global administrator cannot be removed because it can´t be created during startup
    /// </summary>
    public class CannotRemoveGlobalAdministratorException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CannotRemoveGlobalAdministratorException(LocalizedServerMessage message) : base(message)
        {
        }

        public CannotRemoveGlobalAdministratorException(string methodName, params object[] args) : this(null, null, MessagesResources.CannotRemoveGlobalAdministratorException, args)
        {
        }

        public CannotRemoveGlobalAdministratorException(CultureInfo culture, string methodName) : this(null, methodName, MessagesResources.CannotRemoveGlobalAdministratorException)
        {
        }

        public CannotRemoveGlobalAdministratorException() : this(null, null, MessagesResources.CannotRemoveGlobalAdministratorException)
        {
        }

        public CannotRemoveGlobalAdministratorException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public CannotRemoveGlobalAdministratorException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public CannotRemoveGlobalAdministratorException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region CertificateUploadException
    /// <summary>
    /// Follows the same constructor pattern as the classes above, defaulting to the
    /// CertificateUploadException resource key.
    /// </summary>
    public class CertificateUploadException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CertificateUploadException(LocalizedServerMessage message) : base(message)
        {
        }

        public CertificateUploadException(string methodName, params object[] args) : this(null, null, MessagesResources.CertificateUploadException, args)
        {
        }

        public CertificateUploadException(CultureInfo culture, string methodName) : this(null, methodName, MessagesResources.CertificateUploadException)
        {
        }

        public CertificateUploadException() : this(null, null, MessagesResources.CertificateUploadException)
        {
        }

        public CertificateUploadException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public CertificateUploadException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public CertificateUploadException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region CheckLicenseException
    /// <summary>
    /// Unlike its siblings, its default key is CheckLicenseException_NewLicenseMissing rather than
    /// a key named after the class, so the parameterless form reports a missing new license.
    /// </summary>
    public class CheckLicenseException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CheckLicenseException(LocalizedServerMessage message) : base(message)
        {
        }

        public CheckLicenseException(string methodName, params object[] args) : this(null, null, MessagesResources.CheckLicenseException_NewLicenseMissing, args)
        {
        }

        public CheckLicenseException(CultureInfo culture, string methodName) : this(null, methodName, MessagesResources.CheckLicenseException_NewLicenseMissing)
        {
        }

        public CheckLicenseException() : this(null, null, MessagesResources.CheckLicenseException_NewLicenseMissing)
        {
        }

        public CheckLicenseException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public CheckLicenseException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public CheckLicenseException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion

    #region BackupException
    /// <summary>
    /// Same pattern; the parameterless overload and the overload taking only arguments use the
    /// BackupException resource key.
    /// </summary>
    public class BackupException : dvBaseApplicationException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BackupException(LocalizedServerMessage message) : base(message)
        {
        }

        public BackupException(string methodName, params object[] args) : this(null, null, MessagesResources.BackupException, args)
        {
        }

        public BackupException(CultureInfo culture, string methodName) : this(null, methodName, MessagesResources.BackupException)
        {
        }

        public BackupException() : this(null, null, MessagesResources.BackupException)
        {
        }

        public BackupException(string methodName, MessagesResources resource) : this(null, methodName, resource)
        {
        }

        public BackupException(string methodName, MessagesResources resource, params object[] args) : this(null, methodName, resource, args)
        {
        }

        public BackupException(CultureInfo culture, string methodName, MessagesResources resource, params object[] args) : base(culture, methodName, resource, args)
        {
        }
    }
    #endregion
}
