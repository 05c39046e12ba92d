/*
 * Registers an upcoming upload for a service extension plugin and returns a new GUID for it. Post
 * checks that the route names a loaded plugin and deserializes the request's UploadInformation
 * JSON into the type that plugin declares. It then caches the GUID, the route, that object and a
 * DTO copy of the caller's user session in the upload cache region, under a key built from the
 * GUID.
 */
using System;



using cyravik.Contract.Exceptions;
using cyravik.Contract.Operations.Documents;
using cyravik.Contract.Operations.ServiceExtensionPlugin;
using cyravik.Contract.Plugins.ServiceExtensionPlugin;
using cyravik.Services.Common;
using cyravik.Services.Helper;
using cyravik.Data.Dal;
using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using System.Threading;

namespace cyravik.Services.Documents
{
    public class PrepareServiceExtensionUploadService : dvBaseSessionSecuredService
    {
        

        public object Post(PrepareServiceExtensionUpload request)
        {
            PrepareServiceExtensionUploadResponse response = new PrepareServiceExtensionUploadResponse();

            // The session is mapped to a new DTO here, so the cached entry holds its own object
            // rather than the live session.
            dtoUsersessions activeUserSession = cyravik.Services.Common.StaticObjects.AutoMapperInstance.Map<dtoUsersessions>(
                    ActiveUserSession);

            // An unknown extension name throws a ServiceExtensionException with a localized
            // message. The culture passed is the parent of the current UI culture, e.g. "de" for
            // "de-DE".
            if (!StaticObjects.ServiceExtensionPluginInstances.ContainsKey(request.Route.ServiceExtensionName))
            {
                LocalizedServerMessage message = LocalizedMessageHelper.GetMessage(new Usersessions() { UiCulture = System.Threading.Thread.CurrentThread.CurrentUICulture.Parent.ToString() }, "PrepareServiceExtensionUpload", "PrepareServiceExtensionUpload_ServiceExtensionNotFound", request.Route.ServiceExtensionName);
                throw new ServiceExtensionException(ActiveUserSession.Userloginname, message);
            }

            IServiceExtensionPlugin plugin = StaticObjects.ServiceExtensionPluginInstances[request.Route.ServiceExtensionName];

            Type uploadType = plugin.UploadInformationType;

            object uploadInformation = ServiceStack.Text.JsonSerializer.DeserializeFromString(request.UploadInformation, uploadType);

            ServiceExtensionUploadCacheObject obj = new ServiceExtensionUploadCacheObject()
            {
                ActiveUserSessionDto = activeUserSession,
                UploadGuid = Guid.NewGuid().ToString(),
                UploadRoute = request.Route,
                UploadInformation = uploadInformation
                
            };
            
            string cacheKeyData = ConstValues.CACHEITEM_FILEUPLOAD_BY_GUID(obj.UploadGuid);
            CacheHelper.Remove(cacheKeyData, "CACHEREGION_FILEUPLOAD");

            // The entry is kept under FileUploadCacheItemPolicy; the GUID in the response is the
            // only key handed back to the caller.
            CacheHelper.Set(cacheKeyData, obj, ConstValues.FileUploadCacheItemPolicy, "CACHEREGION_FILEUPLOAD");
            _log.DebugFormat("DocumentUpload: Created document upload object for GUID {0}", obj.UploadGuid);
            response.UploadGuid = obj.UploadGuid;
           
            return response;
        }
    }
}
