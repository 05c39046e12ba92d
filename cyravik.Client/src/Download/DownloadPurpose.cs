/*
 * Reasons a download is made; None is zero, so it is the default value.
 */
namespace cyravik.Client.Download
{
    public enum DownloadPurpose
    {
        None,
        Scan,
        Viewer,
        Mail,
        Open,
        Checkout,
        Export,
        Staple,
        Attachment,
        Temp
    }
}
