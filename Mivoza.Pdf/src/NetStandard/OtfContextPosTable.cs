/*
 * Base for context positioning subtables, and the dispatcher that picks a format reader. Read
 * peeks at the format word, rewinds, hands the stream to the matching reader and then attaches the
 * owning GPOS table.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class OtfContextPosTable : PositioningSubtable
{
    protected ushort generatorLength;
    /// <summary>
    /// Owning GPOS table, set only by Read after the format reader returns.
    /// </summary>
    private OtfGposTable timerInstance;

    public OtfContextPosTable()
    {
    }

    internal ushort AllocateFile
    {
        get { return generatorLength; }
        set { generatorLength = value; }
    }

    internal OtfGposTable OrderToolbar
    {
        get { return timerInstance; }
        set { timerInstance = value; }
    }

    internal new static OtfContextPosTable Read(Stream stream, OtfGposTable gposTable)
    {
        OtfContextPosTable projectScope = null;
        bool formatValid = true;
        ushort format = OtfTable.ReadUInt16(stream, ref formatValid);
        if (formatValid)
        {
            // Rewinding two bytes makes the format reader start at the subtable start, which its
            // offsets are measured from, and lets it read the format word itself.
            stream.Seek(-2L, SeekOrigin.Current);
            switch (format)
            {
                case 1:
                    projectScope = OtfContextPosFormat1.ReduceForm(stream);
                    break;
                case 2:
                    projectScope = OtfContextPosFormat2.AllocateSelection(stream);
                    break;
                case 3:
                    projectScope = OtfContextPosFormat3.UpdateStub(stream);
                    break;
            }
        }

        // Formats other than 1 to 3, or a failed format read, give null, and nothing is attached.
        if (projectScope != null)
        {
            projectScope.timerInstance = gposTable;
        }

        return projectScope;
    }

    public virtual string AddAspect()
    {
        return "Context lookup";
    }
}
