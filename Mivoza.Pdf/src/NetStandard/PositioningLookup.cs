/*
 * Reads one GPOS lookup and all its subtables. Read records the lookup start and, when a length is
 * given, checks it against the stream length. It then reads the shared lookup header, seeks to
 * each subtable offset from that start, and picks a reader by the lookup type. The context,
 * chained-context and extension readers also receive the GPOS table.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class PositioningLookup : LookupTable
{
    /// <summary>
    /// One entry per subtable offset; null where the lookup type has no reader here.
    /// </summary>
    private PositioningSubtable[] subtables;

    internal PositioningLookup()
    {
    }

    internal PositioningSubtable[] Subtables
    {
        get { return subtables; }
    }

    internal new static PositioningLookup Read(Stream stream, int tableLength, OtfGposTable gposTable)
    {
        long position = stream.Position;
        var componentEventArgs = new PositioningLookup();
        if (tableLength > 0)
        {
            // When tableLength is zero or negative, no bounds check is made.
            componentEventArgs.IsValid = position + tableLength <= stream.Length;
        }

        // The loop needs lookupType and subtableOffsets, so the header read comes before it.
        LookupTable.ReadHeader(componentEventArgs, stream);
        componentEventArgs.subtables = new PositioningSubtable[componentEventArgs.subtableOffsets.Length];
        for (int i = 0; i < componentEventArgs.subtableOffsets.Length; i++)
        {
            stream.Seek(position + componentEventArgs.subtableOffsets[i], SeekOrigin.Begin);
            // Every subtable of a lookup shares the lookup's type, so the same branch runs on each
            // pass.
            ushort lookupType = componentEventArgs.lookupType;
            switch (lookupType)
            {
                case 1:
                    componentEventArgs.subtables[i] = OtfSinglePosTable.Read(stream);
                    break;
                case 2:
                    componentEventArgs.subtables[i] = OtfPairPosTable.Read(stream);
                    break;
                case 3:
                    componentEventArgs.subtables[i] = CursiveAttachmentSubtable.Read(stream);
                    break;
                case 4:
                    componentEventArgs.subtables[i] = OtfMarkBasePosTable.Read(stream);
                    break;
                case 5:
                    componentEventArgs.subtables[i] = OtfMarkLigPosTable.Read(stream);
                    break;
                case 6:
                    componentEventArgs.subtables[i] = OtfMarkMarkPosTable.Read(stream);
                    break;
                case 7:
                    componentEventArgs.subtables[i] = OtfContextPosTable.Read(stream, gposTable);
                    break;
                case 8:
                    componentEventArgs.subtables[i] = OtfChainContextPosTable.Read(stream, gposTable);
                    break;
                case 9:
                    {
                        ushort extensionType;
                        // The unwrapped type is discarded, and the result is stored like any other
                        // subtable.
                        componentEventArgs.subtables[i] = OtfExtensionPosTable.Read(stream, gposTable, out extensionType);
                        break;
                    }
            }
        }

        return componentEventArgs;
    }

    public virtual string AddAspect()
    {
        return "Unknown lookup type";
    }
}
