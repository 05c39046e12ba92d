namespace cyravik.Client.Download
{
    /// <summary>
    /// Eventargs of a UpdatedDownloadElementDownloadEvent that contains the specified DownloadElement
    /// </summary>
    public class DownloadUpdatedEventArgs: System.EventArgs
    {
        /// <summary>
        /// Create a new DownloadUpdatedEventArgs instance
        /// </summary>
        public DownloadUpdatedEventArgs(DownloadElement downloadElement)
        {
            this.UpdatedDownloadElement = downloadElement;
        }

        /// <summary>
        /// Public acessible property to get the updated DownloadElement 
        /// </summary>
        public DownloadElement UpdatedDownloadElement
        {
            get;
            private set;
        }

        /// <summary>
        /// Public acessible bool to set/get the Complete Status of the Downloadset
        /// </summary>
        public bool IsSetComplete
        {
            get;
            private set;
        }
    }
}
