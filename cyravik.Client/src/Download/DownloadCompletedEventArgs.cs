namespace cyravik.Client.Download
{
    /// <summary>
    /// Eventargs of a IsCompleteDownloadElementDownloadEvent that contains the specified DownloadElement
    /// </summary>
    public class DownloadCompletedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Creates a new DownloadCompletedEventArgs instance
        /// </summary>
        public DownloadCompletedEventArgs(DownloadElement downloadElement)
        {
            // IsSetComplete is worked out once, when the event args are created. It is true only
            // if every item of the parent set is Completed at that moment. An empty set counts as
            // complete.
            this.CompletedDownloadElement = downloadElement;
            bool allOkay = true;
            DownloadSet tmpDs = downloadElement.ParentDownloadSet;
            // The loop stops at the first element that is not complete, since a single one is
            // enough to make the set incomplete.
            foreach (DownloadElement tmpEl in tmpDs.Items)
            {
                if (tmpEl.Status != DownloadStatus.Completed)
                {
                    allOkay = false;
                    break;
                }
            }
            this.IsSetComplete = allOkay;
        }

        /// <summary>
        /// Public acessible property to get the complete DownloadElement
        /// </summary>
        public DownloadElement CompletedDownloadElement
        {
            get;
            private set;
        }

        /// <summary>
        /// Public acessible property to get/set the Complete Status of the Downloadset
        /// </summary>
        public bool IsSetComplete
        {
            get;
            private set;
        }
    }
}
