namespace cyravik.Client.Download
{
    /// <summary>
    /// Eventargs of a CancelledDownloadElementDownloadEvent that contains the specified DownloadElement
    /// </summary>
    public class DownloadCancelledEventArgs : System.EventArgs
    {
        /// <summary>
        /// Creates a new DownloadCancelledEventArgs instance
        /// </summary>
        public DownloadCancelledEventArgs(DownloadElement downloadElement)
        {
            this.CancelledDownloadElement = downloadElement;
        }

        /// <summary>
        /// Public accessible propertry to get the canceled DownloadElement
        /// </summary>
        public DownloadElement CancelledDownloadElement
        {
            get;
            private set;
        }
    }
}
