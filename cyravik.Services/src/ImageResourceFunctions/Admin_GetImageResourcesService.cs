/*
 * Lists image resource entries for admins, or streams the bytes of one image slot directly as an
 * HTTP result. The entities are queried and mapped to DTOs inside a unit of work. If a name filter
 * and a content slot are both given, the single match's bytes are returned with its stored MIME
 * type, or a 404 is returned. Otherwise the DTO list is returned, with image content stripped
 * unless the request asks to keep it.
 */
using cyravik.Contract.Dto;
using cyravik.Contract.Operations.ImageResources;
using cyravik.Services.Common;
using System;
using System.IO;
using System.Linq;
using ServiceStack;
using System.Collections.Generic;
using cyravik.Data.Dal;
using NHibernate;
using ServiceStack.Text;
using cyravik.Services.Helper;
using cyravik.Services.RequestFilters;
using System.Data;
using ServiceStack.Web;
using cyravik.Contract.Common;

namespace cyravik.Services.ImageResourceFunctions
{
    [NeedsAdminRights]
    public class Admin_GetImageResourcesService : dvBaseSessionSecuredService
    {
        public object Get(Admin_GetImageResources request)
        {
            return Post(request);
        }

        /// <summary>
        /// Get forwards here, so both verbs behave the same way.
        /// </summary>
        public object Post(Admin_GetImageResources request)
        {
            // Execute Service
            Admin_GetImageResourcesResponse response = new Admin_GetImageResourcesResponse();
            // ImageResourceList is filled only inside this unit of work, and every later step
            // reads it, so it must stay inside the delegate.
            UnitOfWorkHelpers.Run(
                UnitOfWork,
                (ISession _session) =>
                {
                    BusinessImageResources bs = new BusinessImageResources(_session, ActiveUserSession);
                    // The business query matches the name exactly, without the case-insensitive
                    // match used by the other operations, and always filters by image type.
                    IList<Imageresources> imageResources = bs.GetImageResources(request);
                    response.ImageResourceList = StaticObjects.AutoMapperInstance.Map<IList<Imageresources>, IList<dtoImageresources>>(imageResources);
                },
                IsolationLevel.ReadUncommitted);

            // Check if image resource stream is requested
            if(!String.IsNullOrEmpty(request.FilterByName) && request.ImageToStream != dvImageResourceContent.NoContent)
            {
                // We must have one element only
                if (response.ImageResourceList.Count == 1)
                {
                    // Check requested resource
                    dtoImageresources imageToStream = response.ImageResourceList[0];
                    byte[] actualResource = null;
                    // A slot value other than the five listed leaves actualResource null, so the
                    // request falls through to the "is empty" 404 below.
                    switch(request.ImageToStream)
                    {
                        case dvImageResourceContent.Imgsmall:
                            actualResource = imageToStream.Imgsmall;
                            break;

                        case dvImageResourceContent.Imgsmallselected:
                            actualResource = imageToStream.Imgsmallselected;
                            break;

                        case dvImageResourceContent.Imgmedium:
                            actualResource = imageToStream.Imgmedium;
                            break;

                        case dvImageResourceContent.Imglarge:
                            actualResource = imageToStream.Imglarge;
                            break;

                        case dvImageResourceContent.Imgxlarge:
                            actualResource = imageToStream.Imgxlarge;
                            break;
                    }

                    // Return Http Result
                    if(actualResource == null || actualResource.Length == 0)
                    {
                        // An empty or unset slot returns 404 rather than an empty body.
                        return new HttpError(System.Net.HttpStatusCode.NotFound, "404", String.Format("Resource {0} is empty", request.FilterByName));
                    }
                    else
                    {
                        // The stream wraps the stored array directly, and HttpResult writes it as
                        // the response body instead of serializing the DTO.
                        MemoryStream resultStream = new MemoryStream(actualResource);
                        // The stored MIME type is sent as the content type.
                        return new HttpResult(resultStream, imageToStream.Mimetype);
                    }
                }
                else
                {
                    // Any count other than one, including zero matches, gives this 404, so a name
                    // that exists only under another image type also reports not found.
                    return new HttpError(System.Net.HttpStatusCode.NotFound, "404", String.Format("Resource {0} not found", request.FilterByName));
                }
            }

            // Content is cleared only after the mapping is done. The small image can be kept on
            // its own, for example for list thumbnails.
            if(!request.IncludeContentInResponse)
            {
                // Reset content streams
                response.ImageResourceList.ToList().ForEach(m =>
                {
                    // ToList builds a new list but holds the same DTO objects, so nulling their
                    // slots here changes the items in the returned response. For example, with
                    // IncludeSmallImageInResponse set, each item keeps only Imgsmall.
                    m.Imgsmallselected = m.Imgmedium = m.Imglarge = m.Imgxlarge = null;
                    if(!request.IncludeSmallImageInResponse) m.Imgsmall = null;
                });
            }

            // This point is reached only when no single image was streamed, and the list may be
            // empty.
            return response;
        }
    }
}
