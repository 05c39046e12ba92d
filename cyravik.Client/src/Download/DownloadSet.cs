using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System.Linq;

namespace cyravik.Client.Download
{
    /// <summary>
    /// A class represnation a set of DownloadElement, which can be downloaded as a bundle
    /// </summary>
    public class DownloadSet
    {
        /// <summary>
        /// Gets/Sets the purpose of the downloadset
        /// </summary>
        public DownloadPurpose PurposeOfSet { get; set; }


        /// <summary>
        /// Gets or Sets the items to be downloaded as a set of  DownloadElements
        /// </summary>
        public List<DownloadElement> Items { get; set; }

        /// <summary>
        /// Starts the download of all elemets of the set
        /// </summary>
        /// <param name="targetFolder">Target folder for exported files</param>
        public async Task StartDownloadAsync(string targetFolder)
        {
            // A single item is downloaded with a null target folder, while two or more use
            // targetFolder. An empty set does nothing.
            if (this.Items.Count > 1)
            {
                await DownloadAllElementsAsync(targetFolder);
            }
            else if (this.Items.Count == 1)
            {
                await this.Items[0].DownloadAsync(null);
            }
        }

        /// <summary>
        /// Downloads one or more downloadElements to a specific folder
        /// </summary>
        /// <param name="targetFolder">Target folder for exported files</param>
        private async Task DownloadAllElementsAsync(string targetFolder)
        {
            // At most 5 downloads run at once. For example, 12 items run as waves of at most 5.
            SemaphoreSlim semaphore = new SemaphoreSlim(5); // Limit concurrent downloads
            Task[] tasks = Items.Select(async item =>
            {
                await semaphore.WaitAsync();
                try
                {
                    await item.DownloadAsync(targetFolder);
                }
                finally
                {
                    // Release happens in finally, so a failed download does not use up one of the
                    // 5 slots.
                    semaphore.Release();
                }
            }).ToArray();

            // If any download fails, WhenAll rethrows its error, but only after all the other
            // downloads have finished.
            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Cancels the one or more active downloads
        /// </summary>
        public void Cancel()
        {
            foreach (DownloadElement item in Items)
            {
                item.Cancel();
            }
        }
        public bool ErrorReported { get; internal set; } = false;
    }
}
