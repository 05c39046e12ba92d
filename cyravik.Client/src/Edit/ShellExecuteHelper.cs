/*
 * Opens a file with the Windows shell's "open" verb through a P/Invoke call to ShellExecuteEx in
 * shell32.dll.
 */
using System;
using System.Runtime.InteropServices;

namespace cyravik.Client.Edit
{
    class ShellExecuteHelper
    {
        private const int SW_SHOWNORMAL = 1;
        private const uint SEE_MASK_INVOKEIDLIST = 12;
        /// <summary>
        /// Field order and types must match the native SHELLEXECUTEINFO layout. The native call
        /// reads the structure's size from cbSize.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SHELLEXECUTEINFO
        {
            public int cbSize;
            public uint fMask;
            public IntPtr hwnd;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpVerb;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpFile;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpParameters;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpDirectory;
            public int nShow;
            public IntPtr hInstApp;
            public IntPtr lpIDList;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string lpClass;
            public IntPtr hkeyClass;
            public uint dwHotKey;
            public IntPtr hIcon;
            public IntPtr hProcess;
        }
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        static extern bool ShellExecuteEx(ref SHELLEXECUTEINFO lpExecInfo);

        /// <summary>
        /// Returns the native call's success flag and does not wait for or track the started
        /// application.
        /// </summary>
        public static bool OpenFileWithDefaultApp(String filePath)
        {
            SHELLEXECUTEINFO sei = new SHELLEXECUTEINFO();
            // Set the size.
            sei.cbSize = Marshal.SizeOf(sei);
            // Set as a fixed mask value; no process handle is requested, so hProcess is not used.
            sei.fMask = SEE_MASK_INVOKEIDLIST;
            // Set the action to "open".
            sei.lpVerb = "open";
            sei.lpFile = filePath;
            sei.nShow = SW_SHOWNORMAL;

            // Invoke the shell execute.
            return ShellExecuteEx(ref sei);
        }


    }
}
