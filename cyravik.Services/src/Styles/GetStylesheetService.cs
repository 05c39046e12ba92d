/*
 * Streams a recoloured CSS bundle. The request handler checks that both colours are six-digit hex,
 * strips an optional leading '#', and hands the request to StyleStreamedResponse with a debug flag
 * taken from the URL. It also stores the writer's content type and file name in Request.Items. The
 * writer does the real work later, when WriteTo is called: it picks a resource folder by the debug
 * flag, joins every matching CSS file in name order, and rewrites four fixed placeholder colours
 * on each line.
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
using System.Net;
using ServiceStack.Web;
using log4net;
using cyravik.Services.Documents;
using System.Text.RegularExpressions;
using System.Net.NetworkInformation;

namespace cyravik.Services.Styles
{
    /// <summary>
    /// Return CSS stylesheet 
    /// </summary>
    [SetDownloadHeaders()]
    [LastModifiedByConfiguration()]
    public class GetStylesheetService : dvBaseServiceWithoutDatabase
    {

        public object Get(GetStylesheet request)
        {
            return Post(request);
        }

        public object Post(GetStylesheet request)
        {
            // Debug mode depends only on the request URL containing "/cyravik-all-debug". It
            // switches the writer to the build resource folder and the debug file pattern.
            bool isDebug = Request.AbsoluteUri.Contains("/cyravik-all-debug");

            // check and convert incoming colors

            if (string.IsNullOrEmpty(request.Color1) || string.IsNullOrEmpty(request.Color2))
            {
                // Missing colours and malformed colours raise the same localized message. A new
                // Usersessions object carries only the current UI culture, for the message lookup.
                var localizedServerMessage = LocalizedMessageHelper.GetMessage(new Data.Dal.Usersessions { UiCulture = Culture.ToString() }, "Stylesheet", "Stylesheet_InvalidColorCodesException");
                throw new cyravik.Contract.Exceptions.InvalidOperationException("", localizedServerMessage);
            }

            // Accepts exactly six hex digits with an optional leading '#'. "#1a2B3c" and "1a2B3c"
            // match, while "#abc" and "1a2b3c4" do not.
            var regex = new Regex("^#?([0-9a-fA-F]{6})$");
            if (!regex.IsMatch(request.Color1) || !regex.IsMatch(request.Color2))
            {
                var localizedServerMessage = LocalizedMessageHelper.GetMessage(new Data.Dal.Usersessions { UiCulture = Culture.ToString() }, "Stylesheet", "Stylesheet_InvalidColorCodesException");
                throw new cyravik.Contract.Exceptions.InvalidOperationException("", localizedServerMessage);
            }

            // Group 1 excludes the '#', so both colours are stored bare and the writer adds '#'
            // itself. For example, "#1a2B3c" becomes "1a2B3c".
            request.Color1 = regex.Match(request.Color1).Groups[1].Value;
            request.Color2 = regex.Match(request.Color2).Groups[1].Value;

            // No file is read here. The files are read only when WriteTo is called on the writer.
            StyleStreamedResponse writer = new StyleStreamedResponse(request, isDebug);
            GetStylesheetResponse response = new GetStylesheetResponse(writer);

            HttpResponseHeaderDetails headerDetails = new HttpResponseHeaderDetails();
            headerDetails.ContentType = writer.ContentType;
            headerDetails.FileName = writer.FileName;
            headerDetails.DownloadAsAttachment = true;
            Request.Items["HTTPRESPONSEHEADER_DETAILS"] = headerDetails;

            return response;
        }
    }

    /// <summary>
    /// Defers building the CSS until the response stream is available. It keeps the validated
    /// request and the debug flag given at construction.
    /// </summary>
    public class StyleStreamedResponse : IStreamWriter, IHasOptions
    {

        private GetStylesheet _request = null;
        private bool _debug = false;
        protected ILog _log = LogManager.GetLogger("cyravik.Server");
        private string _outputFileName = null;
        private string _outputContentType = null;

        public StyleStreamedResponse(GetStylesheet request, bool debug)
        {
            _request = request;
            _debug = debug;

            _outputContentType = "text/css";
            _outputFileName = "cyravik.css";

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
                string line;
                string newLine;

                // Both resource folders are resolved relative to the directory of the executing
                // assembly.
                string assemblyPath = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).Directory.FullName;
                string resourceFolder;

                List<string> files = new List<string>();
                if (_debug)
                {
                    resourceFolder = Path.Combine(assemblyPath, "webclient", "packages", "cyravik", "build", "resources");
                    DirectoryInfo myDir = new DirectoryInfo(resourceFolder);
                    // Debug takes only cyravik-all-debug*.css files from the build folder, while
                    // release takes every .css file from the resources folder. Both lists are
                    // sorted by name, so the files are always joined in the same order.
                    foreach (var fileInfo in myDir.GetFiles("cyravik-all-debug*.css").OrderBy(f => f.Name))
                    {
                        files.Add(fileInfo.FullName);
                    }
                }
                else
                {
                    resourceFolder = Path.Combine(assemblyPath, "webclient", "cyravik", "resources");
                    DirectoryInfo myDir = new DirectoryInfo(resourceFolder);
                    foreach (var fileInfo in myDir.GetFiles("*.css").OrderBy(f => f.Name))
                    {
                        files.Add(fileInfo.FullName);
                    }
                }

                using (StreamWriter w = new StreamWriter(responseStream))
                {
                    foreach (var file in files)
                    {
                        using (StreamReader r = new StreamReader(file))
                        {
                            // If an HttpListenerException occurs while copying, the rest of this
                            // file is silently skipped and the loop moves on to the next file.
                            try
                            {
                                while (!r.EndOfStream)
                                {
                                    // Each line gets case-insensitive replacements applied one
                                    // after another to the already changed text. A requested
                                    // colour equal to a later placeholder is therefore replaced
                                    // again: Color1 "3D3D3D" turns "#B9181D" into "#3D3D3D", which
                                    // then becomes "#" plus Color2.
                                    line = r.ReadLine();

                                    // here it is changed
                                    newLine = clsHelper.Replace(line, "#B9181D", "#" + _request.Color1, StringComparison.CurrentCultureIgnoreCase);
                                    newLine = clsHelper.Replace(newLine, "#3D3D3D", "#" + _request.Color2, StringComparison.CurrentCultureIgnoreCase);

                                    // The other two placeholders get shades computed from Color1
                                    // by ColorHelper.LightenHtmlColor, with factors 0.4 and 0.2.
                                    newLine = clsHelper.Replace(newLine, "#F4A9AB", ColorHelper.LightenHtmlColor("#" + _request.Color1, 0.4f), StringComparison.CurrentCultureIgnoreCase);
                                    newLine = clsHelper.Replace(newLine, "#EE7C80", ColorHelper.LightenHtmlColor("#" + _request.Color1, 0.2f), StringComparison.CurrentCultureIgnoreCase);

                                    w.WriteLine(newLine);
                                }
                            }
                            catch (HttpListenerException)
                            { }
                        }
                    }
                }

            }
            finally
            {
                // The response stream is closed on every path, including when a file cannot be
                // opened and the exception propagates.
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
