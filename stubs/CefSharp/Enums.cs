// Stand-in for CefSharp (not served): the enums cyravik's handlers use.
namespace CefSharp
{
    public enum CefReturnValue
    {
        Cancel = 0,
        Continue,
        ContinueAsync
    }

    public enum CefErrorCode
    {
    }

    public enum CefTerminationStatus
    {
    }

    public enum WindowOpenDisposition
    {
    }

    public enum UrlRequestStatus
    {
    }
}
