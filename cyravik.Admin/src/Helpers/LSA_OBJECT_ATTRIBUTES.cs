/*
 * Mirrors the Windows LSA object attributes structure for platform invoke; sequential layout keeps
 * the fields in declared order when marshalled.
 */
using System;
using System.Runtime.InteropServices;

namespace cyravik.Admin.Helpers
{
    [StructLayoutAttribute(LayoutKind.Sequential)]
    internal struct LSA_OBJECT_ATTRIBUTES
    {
        internal Int32 Length;
        internal IntPtr RootDirectory;
        internal IntPtr ObjectName;
        internal Int32 Attributes;
        internal IntPtr SecurityDescriptor;
        internal IntPtr SecurityQualityOfService;
    }
}
