/*
 * Reads one mark record: a mark class followed by an offset to its anchor.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class MarkRecord : OtfTable
{
    private ushort pathInitialized;
    private OtfAnchorTable childFont;

    public MarkRecord()
    {
    }

    /// <summary>
    /// rootSession is the start of the enclosing mark array, and the anchor offset is measured from
    /// it.
    /// </summary>
    internal static MarkRecord Read(Stream stream, uint rootSession)
    {
        var editorContext = new MarkRecord();
        editorContext.pathInitialized = OtfTable.ReadUInt16(stream, ref editorContext.isValid);
        ushort offset = OtfTable.ReadUInt16(stream, ref editorContext.isValid);
        if (offset != 0)
        {
            long position = stream.Position;
            stream.Seek(rootSession + offset, SeekOrigin.Begin);
            editorContext.childFont = OtfAnchorTable.Read(stream);
            // Restoring the position lets the next record in the array be read straight after this
            // one.
            stream.Position = position;
        }

        return editorContext;
    }
}
