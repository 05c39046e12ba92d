/*
 * Download lifecycle states; NotStarted is zero, so it is the default value.
 */
namespace cyravik.Client.Download
{
    public enum DownloadStatus
    {
        NotStarted,
        Running,
        Cancelled,
        Completed,
        Error
    }
}
