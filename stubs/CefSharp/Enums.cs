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

namespace CefSharp
{
    /// <summary>Stand-in: the kinds of file chooser the page can ask for.</summary>
    public enum CefFileDialogMode
    {
        Open = 0,
        OpenMultiple,
        OpenFolder,
        Save
    }

    /// <summary>Stand-in: the kind of a keyboard event.</summary>
    public enum KeyType
    {
        RawKeyDown = 0,
        KeyDown,
        KeyUp,
        Char
    }

    /// <summary>Stand-in: modifier keys and mouse buttons held during an event.</summary>
    [System.Flags]
    public enum CefEventFlags : uint
    {
        None = 0,
        CapsLockOn = 1 << 0,
        ShiftDown = 1 << 1,
        ControlDown = 1 << 2,
        AltDown = 1 << 3,
        LeftMouseButton = 1 << 4,
        MiddleMouseButton = 1 << 5,
        RightMouseButton = 1 << 6,
        CommandDown = 1 << 7,
        NumLockOn = 1 << 8,
        IsKeyPad = 1 << 9,
        IsLeft = 1 << 10,
        IsRight = 1 << 11
    }
}

namespace CefSharp.Enums
{
    /// <summary>Stand-in: the drag operations a drag source allows.</summary>
    [System.Flags]
    public enum DragOperationsMask : uint
    {
        None = 0,
        Copy = 1,
        Link = 2,
        Generic = 4,
        Private = 8,
        Move = 16,
        Delete = 32,
        Every = uint.MaxValue
    }
}
