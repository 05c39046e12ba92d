/*
 * Gives business classes a shared base that holds one request context (database session, active
 * user session, validated request context and caller) and exposes its parts as read-only
 * properties. The constructor builds a BusinessConnector over that same context, so every service
 * a subclass reaches through Business works with the same session and user. Throw and GetException
 * turn a method name, the exception type and an optional appendix into a message key. They look up
 * the localized text for the active user and construct the exception by reflection; Throw raises
 * it, while GetException returns it.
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
using cyravik.Services.Stamp;
using cyravik.Services.UserManagement;
using cyravik.Services.WorkflowConfiguration;
using cyravik.Services.WorkflowRuntime;

namespace cyravik.Services.Common
{
    internal abstract class BusinessBase
    {
        /// <summary>
        /// Set once at construction and never replaced; the four properties below all read through
        /// it.
        /// </summary>
        private readonly BusinessContext _apiCallContext;
        internal NHibernate.ISession Session => _apiCallContext.Session;
        internal Usersessions ActiveUserSession => _apiCallContext.ActiveUserSession;
        internal dvValidatedRequestContext ValidatedRequestContext => _apiCallContext.ValidatedRequestContext;
        internal object Caller => _apiCallContext.Caller;

        protected BusinessConnector Business { get; }

        /// <summary>
        /// Builds a context from the session alone, so ActiveUserSession and Caller are null and
        /// the validated request context ends up with system reference 0.
        /// </summary>
        protected BusinessBase(NHibernate.ISession session) : this(new BusinessContext(session))
        {
        }

        protected log4net.ILog aku = log4net.LogManager.GetLogger("cyravik.Server");

        protected BusinessBase(BusinessContext context)
        {
            _apiCallContext = context;
            // The connector gets this same context object, so services created through it share
            // the session and user session with this class.
            Business = new BusinessConnector(_apiCallContext);
        }

        protected void Throw<TException>(string method, string appendix, params object[] args) where TException : Exception
        {
            var etype = typeof(TException);

            // Key format is method_TypeName, plus _appendix when one is given; for example method
            // "SaveItem", an exception type named "LockedException" and appendix "Open" give
            // "SaveItem_LockedException_Open".
            var ID = method + "_" + etype.Name;
            if (!string.IsNullOrEmpty(appendix)) ID += "_" + appendix;

            LocalizedServerMessage message = null;

            // Any failure of the lookup is caught and replaced by a fixed English text that names
            // the key and method, so a missing message still leads to TException rather than the
            // lookup's own error.
            try
            {
                message = LocalizedMessageHelper.GetMessage(ActiveUserSession, method, ID, args);
            }
            catch (Exception)
            {
                message = new LocalizedServerMessage();
                message.LocalizedMessage = "Could not find exeption description for exception [" + ID + "] in method [" + method + "].";
                message.Message = "Could not find exeption description for exception [" + ID + "] in method [" + method + "].";
                message.Method = method;
            }

            // TException's first constructor must accept (login name, LocalizedServerMessage).
            // The login name is null when there is no ActiveUserSession.
            var constructors = etype.GetConstructors();
            object exception = constructors[0].Invoke(new object[] { ActiveUserSession?.Userloginname, message });

            throw exception as Exception;
        }

        /// <summary>
        /// Uses the same key and reflective construction as Throw, but has no fallback: if the
        /// message lookup fails, that exception propagates instead of a TException being returned.
        /// </summary>
        protected Exception GetException<TException>(string method, string appendix, params object[] args) where TException : Exception
        {
            var etype = typeof(TException);

            var ID = method + "_" + etype.Name;
            if (!string.IsNullOrEmpty(appendix)) ID += "_" + appendix;

            var message = LocalizedMessageHelper.GetMessage(ActiveUserSession, method, ID, args);
            var constructors = etype.GetConstructors();
            object exception = constructors[0].Invoke(new object[] { ActiveUserSession?.Userloginname, message });
            // Returned unthrown so the caller decides where to throw it.
            return exception as Exception;
        }
    }
}
