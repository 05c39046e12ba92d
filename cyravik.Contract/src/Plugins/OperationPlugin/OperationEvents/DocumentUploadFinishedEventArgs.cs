/*
 * Event payload for a finished document upload. It holds the object and version DTOs and whether
 * this was the first version, all set once by the constructor.
 */
using cyravik.Contract.Dto;
using System;

namespace cyravik.Contract.Plugins.OperationPlugin.OperationEvents {
    public class DocumentUploadFinishedEventArgs : EventArgs {
        public DocumentUploadFinishedEventArgs(dtoObjects obj, dtoVersions ver, bool isFirstVersion) {
            this.DtoObject = obj;
            this.DtoVersion = ver;
            this.IsFirstVersion = isFirstVersion;
        }

        public dtoObjects DtoObject { get; private set; }
        public dtoVersions DtoVersion { get; private set; }
        public bool IsFirstVersion { get; private set; }
    }
}
