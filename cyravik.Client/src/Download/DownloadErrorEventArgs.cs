using System;

namespace cyravik.Client.Download
{
    /// <summary>
    /// Eventargs of a DownloadError event that contains the specified DownloadElement and the causing exception
    /// </summary>
    public class DownloadErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new DownloadErrorEventArgs instance
        /// </summary>
        public DownloadErrorEventArgs(DownloadElement downloadElement, Exception ex)
        {
            this.ErrorDownloadElement = downloadElement;
            this.Error = ex;
        }

        /// <summary>
        /// Public accessible propertry to get the error DownloadElement
        /// </summary>
        public DownloadElement ErrorDownloadElement
        {
            get;
            private set;
        }
        /// <summary>
        /// Exception wich causes the DownloadError event
        /// </summary>
        public Exception Error
        {
            get;
            private set;
        }

    }
}
