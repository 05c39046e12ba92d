/*
 * Carries one request's state and hands out the business services that operate on it.
 * BusinessContext bundles the NHibernate session, the active user session, a validated request
 * context and the caller, and makes sure the request context is present with a system reference.
 * BusinessConnector keeps one context and creates most services on first access, caching each so
 * later accesses through the same connector return the same instance. A few factory methods
 * instead take per-call arguments and build a new object each time. Services built from the
 * context share its session and user, but a few receive only the session or only the user session.
 */
using System;
using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Data.Dal;
using cyravik.Services.AuthenticationModule;
using cyravik.Services.BatchImportAPI;
using cyravik.Services.Browsing;
using cyravik.Services.Configuration;
using cyravik.Services.Constraints;
using cyravik.Services.Dashboard;
using cyravik.Services.Documents;
using cyravik.Services.DownloadFunctions;
using cyravik.Services.Export;
using cyravik.Services.FavoritesFunctions;
using cyravik.Services.Helper;
using cyravik.Services.Helper.PasswordHelper;
using cyravik.Services.History;
using cyravik.Services.MyWorkspaceFunctions;
using cyravik.Services.NotesFunctions;
using cyravik.Services.ObjectFunctions;
using cyravik.Services.ObjectRelationFunctions;
using cyravik.Services.Plugins.CloudServiceGatewayPlugin;
using cyravik.Services.Plugins.LookupPlugin;
using cyravik.Services.Plugins.ServiceExtensionPlugin;
using cyravik.Services.Plugins.SystemLinkPlugin;
using cyravik.Services.Security;
using cyravik.Services.SearchFunctions;
using cyravik.Services.UserManagement;
using cyravik.Services.WorkflowConfiguration;
using cyravik.Services.WorkflowRuntime;
using NHibernate;
using cyravik.Services.Stamp;
using System.Reflection;

namespace cyravik.Services.Common
{
    /// <summary>
    /// Immutable after construction: all four properties are get-only and assigned once in the
    /// constructor.
    /// </summary>
    public class BusinessContext
    {
        /// <summary>
        /// The optional parameters let callers that only have a session create a context with no
        /// user, no request context and no caller.
        /// </summary>
        internal BusinessContext(ISession session, Usersessions activeUserSession = null, dvValidatedRequestContext validatedRequestContext = null, object caller = null)
        {
            Session = session;
            ActiveUserSession = activeUserSession;
            ValidatedRequestContext = validatedRequestContext;
            Caller = caller;

            // A missing request context, or one whose SystemReferenceId is not greater than zero,
            // is replaced by a new one carrying the user session's system reference, or 0 without
            // a user session; e.g. a passed context with id 0 plus a user session with
            // Systemreference 12 becomes a new context with id 12. The passed object is dropped in
            // that case, and only SystemReferenceId is set on the new one. After this step
            // ValidatedRequestContext is never null.
            if (ValidatedRequestContext == null || !(ValidatedRequestContext.SystemReferenceId > 0))
            {
                ValidatedRequestContext = new dvValidatedRequestContext() { SystemReferenceId = ActiveUserSession?.Systemreference ?? 0 };
            }
        }

        public ISession Session { get; }
        public Usersessions ActiveUserSession { get; }
        public dvValidatedRequestContext ValidatedRequestContext { get; }
        public object Caller { get; }
    }

    /// <summary>
    /// Per-context hub whose cached services live in its own fields, so two connectors never share
    /// a cached service instance.
    /// </summary>
    public class BusinessConnector
    {
        /// <summary>
        /// The context every service here is built from; assigned only in the constructors.
        /// </summary>
        private BusinessContext _context;
        private BusinessAuthenticationModuleManagement _businessAuthenticationModuleManagement;
        private BusinessConfiguration _businessConfiguration;
        private BusinessObjectTypes _businessObjectTypes;
        private BusinessBrowsing _businessBrowsing;
        private BusinessObjectFunctions _businessObjectFunctions;
        private BusinessObjecttypeDefinition _businessObjecttypeDefinition;
        private BusinessUserFunctions _businessUserFunctions;
        private BusinessRegisteredSystemsManagement _businessRegisteredSystemsManagement;
        private RuleBasedSecurity _businessRuleBasedSecurity;
        private BusinessSearch _businessSearch;
        private BusinessIndexQuery _businessIndexQuery;
        private BusinessMyWorkspace _businessMyWorkspace;
        private BusinessAccessRuleSecurity _businessAccessRuleSecurity;
        private BusinessWorkflowConfiguration _businessWorkflowConfiguration;
        private ProviderFunctions _providerFunctions;
        private BusinessLookupPluginManagement _businessLookupPluginManagement;
        private BusinessAutoCalcProcessor _businessAutoCalcProcessor;
        /// <summary>
        /// The object the cached auto-calc processor was built for, used to decide whether that
        /// processor can be reused.
        /// </summary>
        private Objects _businessAutoCalcProcessorObject;
        private clsDefaultValueProcessor _clsDefaultValueProcessor;
        private BusinessWorkflow _businessWorkflow;
        private BusinessVersions _businessVersions;
        private BusinessObjectRelations _businessObjectRelations;
        private BusinessObjectRelationFunctions _businessObjectRelationFunctions;
        private BusinessServerSettings _businessServerSettings;
        private BusinessSessionManagement _businessSessionManagement;
        private BusinessUserManagement _businessUserManagement;
        private BusinessFavorites _businessFavorites;
        private BusinessAclSecurity _businessAclSecurity;
        private BusinessServiceExtensionPluginManagement _businessServiceExtensionPluginManagement;
        private BusinessObjectDelete _businessObjectDelete;
        private BusinessExport _businessExport;
        private BusinessExtendedRuleSecurity _businessExtendedRuleSecurity;
        private BusinessCustomization _businessCustomization;
        /// <summary>
        /// Holds only the most recently created checker; ObjectKeyfieldChecker builds a new one on
        /// every call and never reads this field back.
        /// </summary>
        private ObjectKeyfieldChecker _businessObjectKeyfieldChecker;
        private BusinessDashboard _businessDashboard;
        private BusinessDocumentUpload _businessDocumentUpload;
        private BusinessDownloads _businessDownloads;
        private BusinessNotes _businessNotes;
        private BusinessLogging _businessLogging;
        private BusinessAutocomplete _businessAutocomplete;
        private MailNewUserPassword _mailNewUserPassword;
        private BackendConstraintReader _backendConstraintReader;
        private BackendExtendedConstraintReader _backendExtendedConstraintReader;
        private BusinessStatistics _businessStatistics;
        private BusinessCloudServiceGatewayPluginManagement _businessCloudServiceGatewayPluginManagement;
        private BusinessSecuredContent _businessSecuredContent;
        private BusinessStamps _businessStamps;

        /// <summary>
        /// Keeps the given context object itself; this is the path BusinessBase uses, so the
        /// connector and the business class see one context.
        /// </summary>
        internal BusinessConnector(BusinessContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Session-only context: no user, no caller, and a request context with system reference 0.
        /// </summary>
        internal BusinessConnector(ISession session)
        {
            _context = new BusinessContext(session);
        }

        /// <summary>
        /// The request context is derived from the user session's system reference.
        /// </summary>
        internal BusinessConnector(ISession session, Usersessions activeUserSession)
        {
            _context = new BusinessContext(session, activeUserSession);
        }

        /// <summary>
        /// The request context passed here is still replaced if it lacks a positive system
        /// reference.
        /// </summary>
        internal BusinessConnector(
            ISession session, 
            Usersessions activeUserSession, 
            dvValidatedRequestContext validatedRequestContext, 
            object caller)
        {
            _context = new BusinessContext(session, activeUserSession, validatedRequestContext, caller);
        }

        /// <summary>
        /// Builds the message key like BusinessBase.Throw but has no lookup fallback, and reads the
        /// login name without a null check, so it needs a non-null ActiveUserSession in the
        /// context.
        /// </summary>
        internal void Throw<TException>(string method, string appendix, params object[] args) where TException : Exception
        {
            var etype = typeof(TException);

            var ID = method + "_" + etype.Name;
            if (!string.IsNullOrEmpty(appendix)) ID += "_" + appendix;

            var message = LocalizedMessageHelper.GetMessage(_context.ActiveUserSession, method, ID, args);
            var constructors = etype.GetConstructors();
            // The first constructor returned for TException receives the login name and the
            // localized message.
            var exception = constructors[0].Invoke(new object[] { _context.ActiveUserSession.Userloginname, message });

            throw exception as Exception;
        }

        /// <summary>
        /// Lets holders of the connector reach the database session of its context.
        /// </summary>
        public ISession CurrentSession => _context.Session;

        /// <summary>
        /// Each lazy property returns the cached service or, while the field is still null, creates
        /// it from _context and stores it; a service is therefore created only if used and then
        /// lives as long as the connector.
        /// </summary>
        internal BusinessAuthenticationModuleManagement AuthenticationModuleManagement => _businessAuthenticationModuleManagement ?? (_businessAuthenticationModuleManagement = new BusinessAuthenticationModuleManagement(_context));
        internal BusinessConfiguration Configuration => _businessConfiguration ?? (_businessConfiguration = new BusinessConfiguration(_context));
        internal BusinessObjectTypes ObjectTypes => _businessObjectTypes ?? (_businessObjectTypes = new BusinessObjectTypes(_context));
        internal BusinessBrowsing Browsing => _businessBrowsing ?? (_businessBrowsing = new BusinessBrowsing(_context));
        internal BusinessObjectFunctions ObjectFunctions => _businessObjectFunctions ?? (_businessObjectFunctions = new BusinessObjectFunctions(_context));
        internal BusinessObjecttypeDefinition ObjecttypeDefinition => _businessObjecttypeDefinition ?? (_businessObjecttypeDefinition = new BusinessObjecttypeDefinition(_context));
        internal BusinessUserFunctions UserFunctions => _businessUserFunctions ?? (_businessUserFunctions = new BusinessUserFunctions(_context));
        internal BusinessRegisteredSystemsManagement RegisteredSystemsManagement => _businessRegisteredSystemsManagement ?? (_businessRegisteredSystemsManagement = new BusinessRegisteredSystemsManagement(_context));
        internal RuleBasedSecurity RuleBasedSecurity => _businessRuleBasedSecurity ?? (_businessRuleBasedSecurity = new RuleBasedSecurity(_context));
        internal BusinessSearch Search => _businessSearch ?? (_businessSearch = new BusinessSearch(_context));
        internal BusinessIndexQuery IndexQuery => _businessIndexQuery ?? (_businessIndexQuery = new BusinessIndexQuery(_context));
        internal BusinessMyWorkspace MyWorkspace => _businessMyWorkspace ?? (_businessMyWorkspace = new BusinessMyWorkspace(_context));
        internal BusinessAccessRuleSecurity AccessRuleSecurity => _businessAccessRuleSecurity ?? (_businessAccessRuleSecurity = new BusinessAccessRuleSecurity(_context));
        internal BusinessWorkflowConfiguration WorkflowConfiguration => _businessWorkflowConfiguration ?? (_businessWorkflowConfiguration = new BusinessWorkflowConfiguration(_context));
        internal ProviderFunctions ProviderFunctions => _providerFunctions ?? (_providerFunctions = new ProviderFunctions(_context));
        internal BusinessLookupPluginManagement LookupPluginManagement => _businessLookupPluginManagement ?? (_businessLookupPluginManagement = new BusinessLookupPluginManagement(_context));
        /// <summary>
        /// Caches a single processor tied to one object and rebuilds it whenever o differs (by !=)
        /// from the object it was made for. Calls with A, A, B, A create a processor for A, reuse
        /// it, build one for B, then build a new one for A, so state from the first A processor is
        /// not kept.
        /// </summary>
        internal BusinessAutoCalcProcessor AutoCalcProcessor(Objects o)
        {
            if (_businessAutoCalcProcessor == null || o != _businessAutoCalcProcessorObject)
            {
                _businessAutoCalcProcessorObject = o;
                _businessAutoCalcProcessor = new BusinessAutoCalcProcessor(_context, _businessAutoCalcProcessorObject);
            }

            return _businessAutoCalcProcessor;
        }
        /// <summary>
        /// Built from the user session only, so it does not receive the database session, request
        /// context or caller.
        /// </summary>
        internal clsDefaultValueProcessor DefaultValueProcessor => _clsDefaultValueProcessor ?? (_clsDefaultValueProcessor = new clsDefaultValueProcessor(_context.ActiveUserSession));
        internal BusinessWorkflow Workflow => _businessWorkflow ?? (_businessWorkflow = new BusinessWorkflow(_context));
        internal BusinessVersions Versions => _businessVersions ?? (_businessVersions = new BusinessVersions(_context));
        internal BusinessObjectRelations ObjectRelations => _businessObjectRelations ?? (_businessObjectRelations = new BusinessObjectRelations(_context));
        internal BusinessObjectRelationFunctions ObjectRelationFunctions => _businessObjectRelationFunctions ?? (_businessObjectRelationFunctions = new BusinessObjectRelationFunctions(_context));
        internal BusinessServerSettings ServerSettings => _businessServerSettings ?? (_businessServerSettings = new BusinessServerSettings(_context));
        /// <summary>
        /// This service and UserManagement receive just the database session, not the context, so
        /// the user session, request context and caller do not reach them.
        /// </summary>
        internal BusinessSessionManagement SessionManagement => _businessSessionManagement ?? (_businessSessionManagement = new BusinessSessionManagement(_context.Session));
        internal BusinessUserManagement UserManagement => _businessUserManagement ?? (_businessUserManagement = new BusinessUserManagement(_context.Session));
        internal BusinessFavorites Favorites => _businessFavorites ?? (_businessFavorites = new BusinessFavorites(_context));
        internal BusinessAclSecurity AclSecurity => _businessAclSecurity ?? (_businessAclSecurity = new BusinessAclSecurity(_context));
        internal BusinessServiceExtensionPluginManagement ServiceExtensionPluginManagement => _businessServiceExtensionPluginManagement ?? (_businessServiceExtensionPluginManagement = new BusinessServiceExtensionPluginManagement(_context));
        internal BusinessObjectDelete ObjectDelete => _businessObjectDelete ?? (_businessObjectDelete = new BusinessObjectDelete(_context));
        internal BusinessExport Export => _businessExport ?? (_businessExport = new BusinessExport(_context));
        internal BusinessExtendedRuleSecurity ExtendedRuleSecurity => _businessExtendedRuleSecurity ?? (_businessExtendedRuleSecurity = new BusinessExtendedRuleSecurity(_context));
        internal BusinessCustomization Customization => _businessCustomization ?? (_businessCustomization = new BusinessCustomization(_context));
        /// <summary>
        /// Unlike the cached services, a new checker is created on each call, so state from a
        /// previous object and type pair never carries over.
        /// </summary>
        internal ObjectKeyfieldChecker ObjectKeyfieldChecker(Objects o, Objecttypes ot)
        {
            _businessObjectKeyfieldChecker = new ObjectKeyfieldChecker(_context, o, ot);
            return _businessObjectKeyfieldChecker;
        }
        internal BusinessDashboard Dashboard => _businessDashboard ?? (_businessDashboard = new BusinessDashboard(_context));
        internal BusinessDocumentUpload DocumentUpload => _businessDocumentUpload ?? (_businessDocumentUpload = new BusinessDocumentUpload(_context));
        internal BusinessDownloads Downloads => _businessDownloads ?? (_businessDownloads = new BusinessDownloads(_context));
        internal BusinessNotes Notes => _businessNotes ?? (_businessNotes = new BusinessNotes(_context));
        internal BusinessLogging Logging => _businessLogging ?? (_businessLogging = new BusinessLogging(_context));
        internal BusinessAutocomplete Autocomplete => _businessAutocomplete ?? (_businessAutocomplete = new BusinessAutocomplete(_context));
        /// <summary>
        /// The batch import helpers are not cached; each call builds a new one from the import
        /// session and operation mode passed in.
        /// </summary>
        internal BatchImportObjectLocator BatchImportObjectLocator(Batchimportsessions batchImportSession, BatchImportWorker.ImportOperationMode importOperationMode)
        {
            return new BatchImportObjectLocator(_context, batchImportSession, importOperationMode);
        }
        internal BatchImportEventLogger BatchImportEventLogger(Batchimportsessions batchImportSession, BatchImportWorker.ImportOperationMode importOperationMode)
        {
            return new BatchImportEventLogger(_context, batchImportSession, importOperationMode);
        }
        internal MailNewUserPassword MailNewUserPassword => _mailNewUserPassword ?? (_mailNewUserPassword = new MailNewUserPassword(_context));
        internal BackendConstraintReader BackendConstraintReader => _backendConstraintReader ?? (_backendConstraintReader = new BackendConstraintReader(_context));
        internal BackendExtendedConstraintReader BackendExtendedConstraintReader => _backendExtendedConstraintReader ?? (_backendExtendedConstraintReader = new BackendExtendedConstraintReader(_context));
        /// <summary>
        /// Also uncached: every call yields an independent builder for the given object type and
        /// import settings.
        /// </summary>
        internal clsQueryBuilder QueryBuilder(Objecttypes ot, Batchimportsessions batchImportSession, BatchImportWorker.ImportOperationMode importOperationMode)
        {
            return new clsQueryBuilder(_context, ot, batchImportSession, importOperationMode);
        }
        internal BusinessStatistics Statistics => _businessStatistics ?? (_businessStatistics = new BusinessStatistics(_context));
        internal BusinessCloudServiceGatewayPluginManagement CloudServiceGatewayPluginManagement => _businessCloudServiceGatewayPluginManagement ?? (_businessCloudServiceGatewayPluginManagement = new BusinessCloudServiceGatewayPluginManagement(_context));
        internal BusinessSecuredContent SecuredContent => _businessSecuredContent ?? (_businessSecuredContent = new BusinessSecuredContent(_context));
        internal BusinessStamps Stamps => _businessStamps ?? (_businessStamps = new BusinessStamps(_context));
    }
}
