/*
 * Reads a mark array: a record count followed by that many mark records, each resolving its anchor
 * from the array start; a zero count yields an empty array.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class OtfMarkArray : OtfTable
{
    public OtfMarkArray()
    {
    }

    internal static MarkRecord[] Read(Stream stream)
    {
        MarkRecord[] array = null;
        var generatorAvailable = true;
        uint start = (uint)stream.Position;
        ushort count = OtfTable.ReadUInt16(stream, ref generatorAvailable);
        array = new MarkRecord[(int)count];
        for (ushort i = 0; i < count; i++)
        {
            array[(int)i] = MarkRecord.Read(stream, start);
        }

        return array;
    }
}
