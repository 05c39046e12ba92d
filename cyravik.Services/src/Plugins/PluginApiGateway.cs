/*
 * Forwards plugin requests to the server's own HTTP API at the local base URL. Before sending a
 * request that needs a session, it gives the request a fresh session GUID and registers the shared
 * dummy user session under that GUID in a static dictionary on NeedsDvSessionAttribute, so the
 * endpoint's session check finds an entry. RunApiMethod sends typed requests through a JSON
 * service client and returns the deserialized response. GetDocument and GetExportSet post the JSON
 * body themselves and return the raw HTTP response, which the caller must read and dispose.
 */
using cyravik.Contract.Interfaces;
using cyravik.Contract.Operations.Documents;
using cyravik.Contract.Operations.ExportFunctions;
using cyravik.Data.Dal;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using cyravik.Services.UserManagement;
using log4net;
using NHibernate;
using NHibernate.Linq;
using NHibernate.SqlCommand;
using ServiceStack;
using ServiceStack.Host;
using ServiceStack.Text;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Net;

namespace cyravik.Services.Plugins;

public class PluginApiGateway : Service
{
    /// <summary>
    /// One instance serves every call, so the same object is stored under several GUIDs, and its
    /// Sessionguid holds whichever GUID RunApiMethod assigned last.
    /// </summary>
    private Usersessions _dummyUserSession = null;
    private ILog _log = LogManager.GetLogger("cyravik.Server.PluginApiGateway");
    /// <summary>
    /// Used only to run the session-registration lambdas below.
    /// </summary>
    private cyravik.Services.Common.UnitOfWork _uow = new UnitOfWork(null);

    public PluginApiGateway(Usersessions dummyUserSession)
    {
        _dummyUserSession = dummyUserSession; 
    }

    /// <summary>
    /// Internal helper method to execute a service stack api method (ones that inherit from IReturn), returns 
    /// the response
    /// </summary>
    internal object RunApiMethod<TResponse>(object request, Guid twoFactorInternalToken = default)
    {


        // Requests that do not implement IRequiresDvSession are sent without any session
        // registration.
        if (request is IRequiresDvSession)
        {
            UnitOfWorkHelpers.Run(_uow, _session =>
            {
                var requestWithSessionGuid = request as IRequiresDvSession;
                // A fresh GUID per call keeps the dictionary key unique, so TryAdd does not
                // collide with an earlier entry.
                requestWithSessionGuid.SessionGuid = Guid.NewGuid();
                var businessSessionManagement = new BusinessSessionManagement(_session);


                // insert a dummy usersession so the api method can be executed.
                _dummyUserSession.Sessionguid = requestWithSessionGuid.SessionGuid.ToString();
                NeedsDvSessionAttribute.PluginApiUsersessionsDict.TryAdd(requestWithSessionGuid.SessionGuid, _dummyUserSession);
            }, IsolationLevel.ReadUncommitted);
        }
        object tResponse1 = null;
        using (var jsonServiceClient = new JsonServiceClient(StaticObjects.LocalhostBaseUrl))
        {

            // The default Guid.Empty sends no two-factor header; any other token is passed on as
            // ITEM_2FAVALIDATION.
            if (twoFactorInternalToken != Guid.Empty)
            {
                jsonServiceClient.AddHeader("ITEM_2FAVALIDATION", twoFactorInternalToken.ToString());
            }

            _log.Debug($"PluginAPIGateway send request of type {request?.GetType()?.Name}");
            try
            {
                // Send<TResponse> deserializes the reply into TResponse, which this method hands
                // back as a plain object.
                tResponse1 = jsonServiceClient.Send<TResponse>(request);
            }
            catch (Exception e)
            {
                // The failure is logged with the request type and then rethrown, so the caller
                // still sees the exception.
                _log.Error($"PluginAPIGateway error while request of type {request?.GetType()?.Name}. Details:{e}");
                throw e;
            }

            var tResponse = tResponse1;
            return tResponse;
        }
    }

    /// <summary>
    /// Internal helper method to execute GetDocument
    /// </summary>
    internal HttpWebResponse GetDocument(GetDocument request)
    {
        // Registration runs to completion before the HTTP call starts, so the session already
        // exists when the endpoint checks it.
        UnitOfWorkHelpers.Run(_uow, _session =>
        {
            var requestWithSessionGuid = request as IRequiresDvSession;
            requestWithSessionGuid.SessionGuid = Guid.NewGuid();
            var businessSessionManagement = new BusinessSessionManagement(_session);


            // insert a dummy usersession so the api method can be executed.

            NeedsDvSessionAttribute.PluginApiUsersessionsDict.TryAdd(requestWithSessionGuid.SessionGuid, _dummyUserSession);
        }, IsolationLevel.ReadUncommitted);
        var upStreamHttpRequest = WebRequest.Create(StaticObjects.LocalhostBaseUrl + "/getdocument");

        upStreamHttpRequest.ContentType = "application/json";
        upStreamHttpRequest.Method = "POST";
        // Value is in milliseconds: 600000 ms is ten minutes.
        upStreamHttpRequest.Timeout = 600000;

        var requestBodyAsJson = request.ToJson();

        // Disposing the writer flushes and closes the request stream, which must happen before
        // GetResponse sends the request.
        using (var requestStream = new StreamWriter(upStreamHttpRequest.GetRequestStream(), System.Text.Encoding.UTF8))
        {
            requestStream.Write(requestBodyAsJson);

        }
        // The cast works because an http or https URL makes WebRequest.Create return an
        // HttpWebRequest; error status codes arrive as a WebException instead of a response.
        var response = (HttpWebResponse)upStreamHttpRequest.GetResponse();
        return response;
    }

    /// <summary>
    /// Internal helper method to execute GetExportSet
    /// </summary>
    internal HttpWebResponse GetExportSet(GetExportSet request)
    {
        // Same registration as in GetDocument, done before the export-set endpoint is called.
        UnitOfWorkHelpers.Run(_uow, _session =>
        {
            var requestWithSessionGuid = request as IRequiresDvSession;
            requestWithSessionGuid.SessionGuid = Guid.NewGuid();
            var businessSessionManagement = new BusinessSessionManagement(_session);


            // insert a dummy usersession so the api method can be executed.

            NeedsDvSessionAttribute.PluginApiUsersessionsDict.TryAdd(requestWithSessionGuid.SessionGuid, _dummyUserSession);
        }, IsolationLevel.ReadUncommitted);
        var upStreamHttpRequest = WebRequest.Create(StaticObjects.LocalhostBaseUrl + "/getexportset");

        upStreamHttpRequest.ContentType = "application/json";
        upStreamHttpRequest.Method = "POST";
        upStreamHttpRequest.Timeout = 600000;

        var requestBodyAsJson = request.ToJson();

        using (var requestStream = new StreamWriter(upStreamHttpRequest.GetRequestStream(), System.Text.Encoding.UTF8))
        {
            requestStream.Write(requestBodyAsJson);

        }
        // The response stream stays open and is owned by the caller.
        var response = (HttpWebResponse)upStreamHttpRequest.GetResponse();
        return response;
    }
}
