/*
 * Lets a session-protected admin user download the Windows desktop client installer. The first
 * installed product of type DESKTOP is found, and its "client" subfolder must hold exactly one
 * top-level .msi or .exe file, which is sent as an attachment. In every other case the service
 * returns 404.
 */
using cyravik.AdminContract.Interfaces;
using cyravik.Admin.Data;
using ServiceStack;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;

namespace cyravik.Admin.Web
{
    [Route("/web_getwindowsclient", "POST,GET")]
    public class Web_GetWindowsClient : IRequiresAdminSession
    {
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }
    }

    public class Web_GetWindowsClientService : cyravik.Admin.Common.dvAdminBaseSessionSecuredService
    {
        public object Get(Web_GetWindowsClient request)
        {
            return Post(request);
        }

        public object Post(Web_GetWindowsClient request)
        {
            var product = Logic.InstalledProducts.BusinessInstalledProducts.CurrentInstalledProductList.FirstOrDefault(p => p.InstalledProductType == AdminContract.Common.dvProductType.DESKTOP);
            if (product != null)
            {
                var clientDir = new DirectoryInfo(System.IO.Path.Combine(product.FullFolderName, "client"));

                // Exactly one installer must be present, with extensions compared
                // case-insensitively. For example, "setup.msi" plus "readme.txt" serves setup.msi,
                // while "a.msi" plus "b.exe" gives 404 because the choice would be ambiguous.
                if (clientDir.Exists && clientDir.EnumerateFiles("*.*", SearchOption.TopDirectoryOnly).Where(s => s.Extension.EqualsIgnoreCase(".msi") || s.Extension.EqualsIgnoreCase(".exe")).Count() == 1)
                {
                    var files = clientDir.EnumerateFiles("*.*", SearchOption.TopDirectoryOnly).Where(s => s.Extension.EqualsIgnoreCase(".msi") || s.Extension.EqualsIgnoreCase(".exe")).ToArray();
                    var file = files[0];
                    // The file is streamed as application/octet-stream, and the true flag marks it
                    // as an attachment, so browsers download it instead of displaying it.
                    return new HttpResult(file, "application/octet-stream", true);
                }
                else
                    return new HttpResult(HttpStatusCode.NotFound, "Client MSI package not found!");
            }
            else
                return new HttpResult(HttpStatusCode.NotFound, "Client MSI package not found!");
        }
    }
}
