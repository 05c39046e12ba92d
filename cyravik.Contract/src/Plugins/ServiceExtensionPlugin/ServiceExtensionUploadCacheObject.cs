/*
 * Mutable holder for one service-extension upload: the user session DTO, an upload guid string, a
 * temporary file name, an untyped upload information object and the upload route.
 */
using cyravik.Contract.Dto;

namespace cyravik.Contract.Plugins.ServiceExtensionPlugin {
    public class ServiceExtensionUploadCacheObject {
        public dtoUsersessions ActiveUserSessionDto {
            get;
            set;
        }

        public string UploadGuid {
            get;
            set;
        }
        public string TempFileame {
            get;
            set;
        }

        public object UploadInformation {
            get;
            set;
        }

        public dtoServiceextensionuploadroute UploadRoute {
            get;
            set;
        }
    }
}
