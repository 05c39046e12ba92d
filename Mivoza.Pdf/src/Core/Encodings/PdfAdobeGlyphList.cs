/*
 * Declares part of a class holding one static string-to-character map, hidden from editor
 * completion lists.
 */
using System.ComponentModel;
using System.Collections.Generic;

namespace Mivoza.Pdf.Core.Encodings
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class PdfAdobeGlyphList
    {
        /// <summary>
        /// Static, so one map is shared by all instances; null until assigned.
        /// </summary>
        private static Dictionary<string, char> _glyphToCodePoint;
    }
}
