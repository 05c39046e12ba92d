/*
 * Serves a brand image: Get hands off to Post, which builds a resource name from the request's
 * name and optional size, reads that resource from the global brand profile's resource manager
 * into a memory stream, and wraps the stream in the response.
 */
using AutoMapper;
using cyravik.Contract.Common;
using cyravik.Contract.Operations.Web;
using cyravik.Services.Branding;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Services.RequestFilters;
using ServiceStack;
using System;

namespace cyravik.Services.Web
{
    [LastModifiedByConfiguration]
    public class Web_BrandImageService : dvBaseServiceWithoutDatabase
    {
        public object Get(Web_BrandImage request)
        {
            // Both verbs share one code path, so they return the same image for the same request.
            return Post(request);
        }

        public object Post(Web_BrandImage request)
        {
            String imageName = null;
            // A Size of 0 selects the bare resource name. Otherwise the size is appended, for
            // example "logo" with 32 becomes "logo_32".
            if (request.Size == 0)
            {
                imageName = request.Name;
            }
            else
            {
                imageName = String.Format("{0}_{1}", request.Name, request.Size);
            }
            
            // Every request reads from the global profile's resource manager.
            var ms = ExtensionHelper.GetMemoryStream(ServerBrandManager.GlobalProfile.ResManager, imageName);
            
            return new Web_BrandImageResponse(ms);
        }
    }

}
