/*
 * Builds the admin stylesheet with two product colors filled in. Post checks and normalizes the
 * colors and records the header details for the download. It then returns a StyleStreamedResponse
 * that does its work only when WriteTo is called. WriteTo joins a set of CSS files in file-name
 * order. In each line it replaces fixed color literals with the requested colors and with lighter
 * versions of the first color.
 */
using cyravik.AdminContract.Operations.Common;
using cyravik.AdminContract.Operations.Styles;
using cyravik.Admin.Logic.Licenses;
using cyravik.Admin.RequestFilters;
using cyravik.Admin.Common;
using cyravik.Admin.Branding;
using cyravik.Admin.Helpers;
using ServiceStack.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using ServiceStack;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using cyravik.Admin.Exceptions;
using Npgsql;
using cyravik.Admin.Licensing;
using log4net;

namespace cyravik.Admin.Logic.Styles
{
    [SetDownloadHeaders]
    public class GetStylesheetService : dvAdminBaseService
    {
        public object Get(GetStylesheet request)
        {
            return Post(request);
        }

        public object Post(GetStylesheet request)
        {
            // A request path containing "/cyravik-all-debug" switches the source to the debug
            // build stylesheets.
            bool isDebugMode = Request.AbsoluteUri.Contains("/cyravik-all-debug");

            // If either color is missing, both are taken from the global brand profile, so a
            // single color that was given is discarded.
            if (string.IsNullOrEmpty(request.Color1) || string.IsNullOrEmpty(request.Color2))
            {
                request.Color1 = AdminBrandManager.GlobalProfile.ProductColor1;
                request.Color2 = AdminBrandManager.GlobalProfile.ProductColor2;
            }

            // Accepts six hex digits with an optional leading "#"; "#1A2B3C" and "1A2B3C" both
            // match, while "#ABC" does not.
            var regex_color_code = new Regex(@"^#?([0-9a-fA-f]{6})$");

            if (!regex_color_code.IsMatch(request.Color1) || !regex_color_code.IsMatch(request.Color2))
            {
                throw new StylesheetRequestException(Culture, "InvalidColorCodes", Exceptions.MessagesResources.StylesheetRequestException_InvalidColorCodes);
            }

            // Group 1 holds the digits without "#", so "#1A2B3C" is stored as "1A2B3C" and WriteTo
            // adds the "#" back.
            request.Color1 = regex_color_code.Match(request.Color1).Groups[1].Value;
            request.Color2 = regex_color_code.Match(request.Color2).Groups[1].Value;

            // No file is read here; the files are opened only when the framework calls WriteTo on
            // the result.
            var result = new StyleStreamedResponse(request, isDebugMode);
            var response = new GetStylesheetResponse(result);

            var httpResponseHeader = new HttpResponseHeaderDetails()
            {
                ContentType = result.ContentType,
                FileName = result.FileName,
                DownloadAsAttachment = true
            };
            Request.Items["HTTPRESPONSEHEADER_DETAILS"] = httpResponseHeader;

            return response;
        }
    }

    /// <summary>
    /// Streams the themed stylesheet built from the request's colors, as text/css under the name
    /// cyravik.css; debug mode changes which source files are read.
    /// </summary>
    public class StyleStreamedResponse : IStreamWriter, IHasOptions
    {
        private GetStylesheet _request = null;
        private bool _debug = false;
        protected ILog _log = LogManager.GetLogger("cyravik.Admin");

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
                var line = string.Empty;
                var sb = string.Empty;

                var baseDirectory = new FileInfo(Assembly.GetExecutingAssembly().Location).Directory.FullName;
                var searchDirectory = string.Empty;
                var searchPattern = string.Empty;

                var files = new List<string>();

                // scan source location
                if (_debug)
                {
                    searchDirectory = Path.Combine(baseDirectory, "webclient", "packages", "cyravik", "build", "resources");
                    var directory = new DirectoryInfo(searchDirectory);
                    // Debug mode reads only files named cyravik-all-debug*.css from the package
                    // build folder, sorted by name, so split parts are joined in sequence.
                    foreach (var file in directory.GetFiles("cyravik-all-debug*.css").OrderBy(f => f.Name))
                    {
                        files.Add(file.FullName);
                    }
                }
                else
                {
                    searchDirectory = Path.Combine(baseDirectory, "webclient", "cyravikAdmin", "resources");
                    var directory = new DirectoryInfo(searchDirectory);
                    // Normal mode joins every .css file in the admin resources folder, sorted by
                    // name.
                    foreach (var file in directory.GetFiles("*.css").OrderBy(f => f.Name))
                    {
                        files.Add(file.FullName);
                    }
                }

                // Disposing this StreamWriter also closes the response stream.
                using (var writer = new StreamWriter(responseStream))
                {
                    foreach (var file in files)
                    {
                        using (var reader = new StreamReader(file))
                        {
                            while (!reader.EndOfStream)
                            {
                                line = reader.ReadLine();

                                // Primary HTML color
                                sb = line.Replace("#B9181D", "#" + _request.Color1, StringComparison.CurrentCultureIgnoreCase);
                                sb = sb.Replace("#3D3D3D", "#" + _request.Color2, StringComparison.CurrentCultureIgnoreCase);

                                // lighten 40% and 20%
                                sb = sb.Replace("#F4A9AB", ColorHelper.LightenHtmlColor("#" + _request.Color1, 0.40f), StringComparison.CurrentCultureIgnoreCase);
                                sb = sb.Replace("#EE7C80", ColorHelper.LightenHtmlColor("#" + _request.Color1, 0.20f), StringComparison.CurrentCultureIgnoreCase);

                                writer.WriteLine(sb);
                            }
                        }
                    }
                }
            }
            finally
            {
                // Closes the stream even when reading a file throws, and the exception still
                // propagates to the caller.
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
