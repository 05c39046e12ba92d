/*
 * Unwraps a GPOS extension positioning subtable: it reads the wrapped lookup type and a 32-bit
 * offset, seeks to the wrapped subtable, and reads it with the reader for that type.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class OtfExtensionPosTable : SubstitutionSubtable
{
    public OtfExtensionPosTable()
    {
    }

    internal static PositioningSubtable Read(Stream stream, OtfGposTable gposTable, out ushort extensionLookupType)
    {
        long position = stream.Position;
        bool generatorAvailable = true;
        // The leading format word is read only to advance the stream.
        OtfTable.ReadUInt16(stream, ref generatorAvailable);
        extensionLookupType = OtfTable.ReadUInt16(stream, ref generatorAvailable);
        uint offset = OtfTable.ReadUInt32(stream, ref generatorAvailable);
        // The offset is relative to the extension subtable start and, being 32-bit, can reach past
        // 65535 bytes.
        stream.Seek(position + offset, SeekOrigin.Begin);
        switch (extensionLookupType)
        {
            case 1:
                return OtfSinglePosTable.Read(stream);
            case 2:
                return OtfPairPosTable.Read(stream);
            case 3:
                return CursiveAttachmentSubtable.Read(stream);
            case 4:
                return OtfMarkBasePosTable.Read(stream);
            case 5:
                return OtfMarkLigPosTable.Read(stream);
            case 6:
                return OtfMarkMarkPosTable.Read(stream);
            case 7:
                return OtfContextPosTable.Read(stream, gposTable);
            case 8:
                return OtfChainContextPosTable.Read(stream, gposTable);
            // Type 9 and unknown types return null; the caller still gets the type through the out
            // parameter.
            default:
                return null;
        }
    }

    public virtual string AddAspect()
    {
        return "Extension positioning lookup";
    }
}
