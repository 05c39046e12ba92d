using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

/// <summary>
/// Cursive attachment subtable; each covered glyph has an entry and an exit anchor.
/// </summary>
internal class DockingPaneList : FileScope
{
    protected ushort generatorLength;
    protected BookmarkSerializer containerHeader;
    protected OptionsAttribute[] containerInitialized;

    public DockingPaneList()
    {
    }

    internal ushort AllocateFile
    {
        get { return generatorLength; }
        set { generatorLength = value; }
    }

    internal new static DockingPaneList CheckTreeNode(Stream variableToken)
    {
        long position = variableToken.Position;
        var dockingPaneList = new DockingPaneList();
        dockingPaneList.generatorLength = OtfTable.ReadUInt16(variableToken, ref dockingPaneList.isValid);
        ushort offset = OtfTable.ReadUInt16(variableToken, ref dockingPaneList.isValid);
        ushort entryCount = OtfTable.ReadUInt16(variableToken, ref dockingPaneList.isValid);
        // The entry and exit offsets of every record are kept flat: index 2n is entry and 2n+1 is
        // exit, so 4 records give 8 slots.
        dockingPaneList.containerInitialized = new OptionsAttribute[(int)entryCount * 2];
        ushort[] array = new ushort[(int)entryCount * 2];
        OtfTable.ReadUInt16Values(variableToken, array, ref dockingPaneList.isValid);
        if (offset > 0)
        {
            variableToken.Seek(position + offset, SeekOrigin.Begin);
            dockingPaneList.containerHeader = BookmarkSerializer.CheckTreeNode(variableToken);
        }

        for (int i = 0; i < array.Length; i++)
        {
            // A glyph without an entry or exit anchor has a zero offset, so its slot stays null.
            if (array[i] != 0)
            {
                variableToken.Seek(position + array[i], SeekOrigin.Begin);
                dockingPaneList.containerInitialized[i] = OptionsAttribute.CheckTreeNode(variableToken);
            }
        }

        return dockingPaneList;
    }

    public virtual string AddAspect()
    {
        return "Cursive attachment lookup - format 1";
    }
}
