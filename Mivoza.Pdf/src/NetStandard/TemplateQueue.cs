/*
 * One-bit flags set; zero is unnamed and prints as 0.
 */
using System;

namespace Mivoza.Pdf.NetStandard
{
    [Flags]
    internal enum TemplateQueue
    {
        variableToken = 1,
    }
}
