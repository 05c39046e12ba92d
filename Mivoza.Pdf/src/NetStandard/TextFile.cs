/*
 * Single-bit flags from 1 to 16; urlHandle, 31, is all five bits combined.
 */
using System;

namespace Mivoza.Pdf.NetStandard
{
    [Flags]
    internal enum TextFile
    {
        variableToken = 0,
        rootSession = 1,
        userDataLength = 2,
        propStoreMap = 4,
        generatorAvailable = 8,
        captionHandle = 16,
        urlHandle = 31,
    }
}
