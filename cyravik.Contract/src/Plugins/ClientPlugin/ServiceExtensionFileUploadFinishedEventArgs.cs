/*
 * Event payload for a finished service-extension file upload, carrying the file name, the upload
 * route and an error flag. The constructor fixes all three values, and the private setters keep
 * outside code from changing them later.
 */
using cyravik.Contract.Dto;
using System;

namespace cyravik.Contract.Plugins.ClientPlugin {
    public class ServiceExtensionFileUploadFinishedEventArgs : EventArgs {

        public ServiceExtensionFileUploadFinishedEventArgs(string filename, dtoServiceextensionuploadroute uploadRoute, bool error) {
            this.Filename = filename;
            this.UploadRoute = uploadRoute;
            this.Error = error;
        }

        public string Filename {
            get;
            private set;
        }

        public dtoServiceextensionuploadroute UploadRoute {
            get;
            private set;
        }

        public bool Error {
            get;
            private set;
        }
    }
}
