/*
 * Parses a GPOS cursive attachment subtable (format 1): a coverage table plus an entry anchor and
 * an exit anchor for each covered glyph, all at offsets from the subtable start. Read hides the
 * base Read with new.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class CursiveAttachmentSubtable : PositioningSubtable
{
    protected ushort generatorLength;
    protected CoverageTable containerHeader;
    /// <summary>
    /// Anchors interleaved by glyph: index 2n is the entry anchor and 2n+1 the exit anchor, null
    /// where the offset is zero.
    /// </summary>
    protected OtfAnchorTable[] containerInitialized;

    public CursiveAttachmentSubtable()
    {
    }

    internal ushort AllocateFile
    {
        get { return generatorLength; }
        set { generatorLength = value; }
    }

    internal new static CursiveAttachmentSubtable Read(Stream stream)
    {
        long position = stream.Position;
        var dockingPaneList = new CursiveAttachmentSubtable();
        dockingPaneList.generatorLength = OtfTable.ReadUInt16(stream, ref dockingPaneList.isValid);
        ushort offset = OtfTable.ReadUInt16(stream, ref dockingPaneList.isValid);
        ushort entryCount = OtfTable.ReadUInt16(stream, ref dockingPaneList.isValid);
        // entryCount pairs need twice as many slots; for 5 glyphs that is 10.
        dockingPaneList.containerInitialized = new OtfAnchorTable[(int)entryCount * 2];
        ushort[] array = new ushort[(int)entryCount * 2];
        OtfTable.ReadUInt16Values(stream, array, ref dockingPaneList.isValid);
        if (offset > 0)
        {
            stream.Seek(position + offset, SeekOrigin.Begin);
            dockingPaneList.containerHeader = CoverageTable.Read(stream);
        }

        for (int i = 0; i < array.Length; i++)
        {
            if (array[i] != 0)
            {
                stream.Seek(position + array[i], SeekOrigin.Begin);
                dockingPaneList.containerInitialized[i] = OtfAnchorTable.Read(stream);
            }
        }

        return dockingPaneList;
    }

    public virtual string AddAspect()
    {
        return "Cursive attachment lookup - format 1";
    }
}
