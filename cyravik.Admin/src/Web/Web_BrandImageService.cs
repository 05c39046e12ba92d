/*
 * Streams a branding image to the client, looked up by name and optional size in the global brand
 * profile's resource manager. For a sized request whose lookup throws, names that start with
 * "LOGO" get one retry using the generic "LOGO_{size}" resource.
 */
using cyravik.Admin.Branding;
using cyravik.Admin.Common;
using cyravik.Admin.Helper;
using cyravik.AdminContract.Interfaces;
using cyravik.AdminContract.Operations.Web;
using ServiceStack;
using ServiceStack.Text;
using System;
using System.Drawing;
using System.IO;
using System.Web;

namespace cyravik.Admin.Web
{
    [cyravik.Admin.RequestFilters.LastModifiedByConfiguration]
    public class Web_BrandImageService : cyravik.Admin.Common.dvAdminBaseService
    {
        public object Get(cyravik.AdminContract.Operations.Web.Web_BrandImage request)
        {
            return Post(request);
        }
        public object Post(cyravik.AdminContract.Operations.Web.Web_BrandImage request)
        {
            string resourceName = null;
            // Size 0 means the unsized resource. For example, Name "LOGO_DARK" with Size 64 looks
            // up "LOGO_DARK_64".
            if (request.Size == 0)
            {
                resourceName = request.Name;
            }
            else
            {
                resourceName = $"{request.Name}_{request.Size}";
            }

            MemoryStream tMemoryStream = null;

            try
            {
                tMemoryStream = AdminBrandManager.GlobalProfile.ResManager.GetMemoryStream(resourceName);
            }
            catch (Exception)
            {
                // Only for sized LOGO requests: "LOGO_DARK" at 64 falls back to "LOGO_64". If that
                // retry also throws, the exception leaves this method. For other names the stream
                // stays null.
                if (request.Name.StartsWith("LOGO") && request.Size != 0)
                {
                    resourceName = $"LOGO_{request.Size}";
                    tMemoryStream = AdminBrandManager.GlobalProfile.ResManager.GetMemoryStream(resourceName);
                }
            }


            return new cyravik.AdminContract.Operations.Web.Web_BrandImageResponse(tMemoryStream);
        }
    }
}
