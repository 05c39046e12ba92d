// Stand-in for Interop.IWshRuntimeLibrary (Windows Script Host COM interop, not served): the
// WshShell coclass interface, created from its CLSID through COM. Without Windows' script host
// no COM object is behind it: creating one fails, as it does on a Windows without WSH.
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    [ComImport]
    [Guid("41904400-BE18-11D3-A28B-00104BD35090")]
    public interface WshShell
    {
        /// <summary>Opens or creates the shortcut file PathLink; returns its IWshShortcut (TargetPath, IconLocation, Description, Save()).</summary>
        [DispId(1002)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateShortcut([In, MarshalAs(UnmanagedType.BStr)] string PathLink);
    }
}
