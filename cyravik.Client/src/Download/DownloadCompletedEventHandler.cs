/*
 * Handler signature for a completed download, given the sender and event details.
 */
namespace cyravik.Client.Download
{
    public delegate void DownloadCompletedEventHandler(object sender, DownloadCompletedEventArgs e);
}
