/*
 * Streams site-specific validation scripts as one JavaScript text. The session-secured handler
 * only creates ValidationScriptsStreamedResponse with the active user session and records content
 * type and file name in Request.Items. When WriteTo runs, the writer opens its own unit of work
 * and loads the server settings matching the CustomValidationScript_ key pattern. For each setting
 * it emits one assignment into DvCore.validationScripts, then closes the stream.
 */
using cyravik.Contract.Common;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Styles;
using cyravik.Services.Common;
using cyravik.Services.RequestFilters;
using cyravik.Services.Helper;
using NHibernate;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using ServiceStack.Web;
using log4net;
using cyravik.Services.Documents;
using System.Net.NetworkInformation;
using cyravik.Data.Dal;

namespace cyravik.Services.Styles
{
    /// <summary>
    /// Return custom validation scripts as JavaScript
    /// </summary>
    [SetDownloadHeaders()]
    [LastModifiedByConfiguration()]
    public class GetValidationScriptsService : dvBaseSessionSecuredService
    {

        public object Get(GetValidationScripts request)
        {
            return Post(request);
        }

        public object Post(GetValidationScripts request)
        {
            bool isDebug = Request.AbsoluteUri.Contains("/cyravik-all-debug");
            bool isMobile = Request.AbsoluteUri.Contains("/mobile/");

            // The active user session is passed in now because the database query runs later,
            // inside WriteTo.
            ValidationScriptsStreamedResponse writer = new ValidationScriptsStreamedResponse(request, ActiveUserSession);
            GetValidationScriptsResponse response = new GetValidationScriptsResponse(writer);

            HttpResponseHeaderDetails headerDetails = new HttpResponseHeaderDetails();
            headerDetails.ContentType = writer.ContentType;
            headerDetails.FileName = writer.FileName;
            headerDetails.DownloadAsAttachment = true;
            Request.Items["HTTPRESPONSEHEADER_DETAILS"] = headerDetails;

            return response;
        }
    }

    public class ValidationScriptsStreamedResponse : IStreamWriter, IHasOptions
    {

        private Usersessions _activeUserSession;
        private GetValidationScripts _request = null;
        protected ILog _log = LogManager.GetLogger("cyravik.Server");
        private string _outputFileName = null;
        private string _outputContentType = null;

        public ValidationScriptsStreamedResponse(GetValidationScripts request, Usersessions activeUserSession)
        {
            _request = request;
            _activeUserSession = activeUserSession;

            _outputContentType = "text/javascript";
            _outputFileName = "validations.js";

            Options = new Dictionary<string, string>();
        }

        public string ContentType
        {
            get { return _outputContentType; }
        }

        public string FileName
        {
            get { return _outputFileName; }
        }

        public void WriteTo(Stream responseStream)
        {
            try
            {
                string outContent = "";

                // The writer does not use the service's UnitOfWork. It builds its own with no
                // business context, and BusinessConnector is bound to the user session captured at
                // construction.
                UnitOfWork unit = new UnitOfWork((BusinessContext)null);
                UnitOfWorkHelpers.Run(unit, (_session) =>
                {
                    BusinessConnector _business = new BusinessConnector(_session, _activeUserSession);

                    // Settings are read under read-uncommitted isolation. A null list leaves the
                    // output empty, and the stream is still written and closed.
                    IList<Serversettings> validationScripts = _business.ServerSettings.GetServerSettings("CustomValidationScript_*", 0);
                    if (validationScripts != null)
                    {
                        foreach (Serversettings script in validationScripts)
                        {
                            // Stripping the prefix gives the map key. A setting
                            // "CustomValidationScript_Email" with text "function(v){return true;}"
                            // produces DvCore.validationScripts['Email']=function(v){return
                            // true;};
                            string settingkey = script.Settingkey.Substring("CustomValidationScript_".Length);
                            // Settingtext is inserted as-is as a JavaScript expression, so it must
                            // be valid script on its own. The assignments are joined with only the
                            // semicolon between them.
                            outContent += $"DvCore.validationScripts['{settingkey}']={script.Settingtext};";
                        }
                    }
                }, IsolationLevel.ReadUncommitted);

                // The whole script is built in memory before anything is written, so a failed
                // query writes nothing. The finally block closes the stream either way.
                using (StreamWriter r = new StreamWriter(responseStream))
                {
                    r.Write(outContent);
                }

            }
            finally
            {
                if (responseStream != null)
                {
                    responseStream.Close();
                    responseStream.Dispose();
                }
            }
        }

        public IDictionary<string, string> Options { get; set; }
    }
}
