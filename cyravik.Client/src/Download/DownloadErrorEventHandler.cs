/*
 * Handler signature for a download error, given the sender and event details.
 */
namespace cyravik.Client.Download
{
    public delegate void DownloadErrorEventHandler(object sender, DownloadErrorEventArgs e);
}
