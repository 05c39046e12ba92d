/*
 * Plain property holder grouping a user session, an upload identifier, a temporary file name,
 * upload details typed only as object, and an upload route.
 */
using cyravik.Contract.Dto;

namespace cyravik.Services.Plugins.ServiceExtensionPlugin
{
    public class ServiceExtensionUploadCacheObject
    {
        public dtoUsersessions ActiveUserSessionDto { get; set; }
        public string UploadGuid { get; set; }
        public string TempFileame { get; set; }
        public object UploadInformation { get; set; }
        public dtoServiceextensionuploadroute UploadRoute { get; set; }
    }
}
