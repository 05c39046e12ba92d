/*
 * Handler signature for a cancelled download, given the sender and event details.
 */
namespace cyravik.Client.Download
{
    public delegate void DownloadCancelledEventHandler(object sender, DownloadCancelledEventArgs e);
}
