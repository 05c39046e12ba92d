/*
 * Handler signature for an updated download, given the sender and event details.
 */
namespace cyravik.Client.Download
{
    public delegate void DownloadUpdatedEventHandler(object sender, DownloadUpdatedEventArgs e);
}
