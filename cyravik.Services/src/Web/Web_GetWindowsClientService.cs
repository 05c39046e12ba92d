/*
 * Serves the client installer from a "client" folder beside the executing assembly. The request
 * type has no properties and is reachable on two routes. Exactly one top-level .msi or .exe file,
 * matched case-insensitively, is returned as an attachment. No folder, no such file, or more than
 * one such file gives 404.
 */
using AutoMapper;
using cyravik.Contract.Common;
using cyravik.Contract.Operations.Web;
using cyravik.Services.Common;
using ServiceStack;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;

namespace cyravik.Services.Web
{
    [Route("/web_getwindowsclient", Verbs = "GET,POST")]
    [Route("/client", Verbs = "GET,POST")]
    public class Web_GetWindowsClient
    {
        
    }

    public class Web_GetWindowsClientService : dvBaseServiceWithoutDatabase
    {
        public object Get(Web_GetWindowsClient request)
        {
            return Post(request);
        }

        public object Post(Web_GetWindowsClient request)
        {
            var assemblyInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
            var clientFolder = new DirectoryInfo(Path.Combine(assemblyInfo.DirectoryName, "client"));
            if (clientFolder.Exists)
            {
                var sourceFoldersCount = clientFolder.EnumerateFiles("*.*", SearchOption.TopDirectoryOnly).Where(s => s.Extension.EqualsIgnoreCase(".msi") || s.Extension.EqualsIgnoreCase(".exe")).Count();
                // If two installers are present, for example one .msi and one .exe, the count is 2
                // and the request gets 404 just as if none were present.
                if (sourceFoldersCount == 1)
                {
                    var msiFiles = clientFolder.EnumerateFiles("*.*", SearchOption.TopDirectoryOnly).Where(s => s.Extension.EqualsIgnoreCase(".msi") || s.Extension.EqualsIgnoreCase(".exe")).ToArray();
                    var msiFile = msiFiles[0];
                    
                    var response = new HttpResult(msiFile, true);
                    // The "R" format produces an RFC 1123 date. Commas are removed from it, which
                    // drops the comma after the weekday name inside the quoted header value.
                    response.Headers["Content-Disposition"] = string.Format("attachment; filename=\"{0}\"; size={1}; modification-date=\"{2}\"", msiFile.Name, msiFile.Length,msiFile.LastWriteTime.ToString("R").Replace(",", ""));
                    return response;
                }
                else
                {
                    return new HttpResult(HttpStatusCode.NotFound, "Client MSI package not found!");
                }
            }
            else
            {
                return new HttpResult(HttpStatusCode.NotFound, "Client MSI package not found!");
            }
        }   
    }

}
