/*
 * Parses a GPOS context positioning subtable in its coverage-based layout (format 3): one coverage
 * table per input position plus a list of lookup records.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class OtfContextPosFormat3 : OtfContextPosTable
{
    private CoverageTable[] syncObjectEnabled;
    /// <summary>
    /// Lookup records stored flat as pairs: index 2n is the sequence index and 2n+1 the lookup
    /// index, so 2 records need 4 values.
    /// </summary>
    private ushort[] lastCancel;

    internal OtfContextPosFormat3()
    {
    }

    internal static OtfContextPosFormat3 UpdateStub(Stream stream)
    {
        long position = stream.Position;
        var vectorInfo = new OtfContextPosFormat3();
        vectorInfo.generatorLength = OtfTable.ReadUInt16(stream, ref vectorInfo.isValid);
        ushort glyphCount = OtfTable.ReadUInt16(stream, ref vectorInfo.isValid);
        // Here both counts come before either list, unlike the chained layout.
        ushort lookupCount = OtfTable.ReadUInt16(stream, ref vectorInfo.isValid);
        ushort[] array = new ushort[(int)glyphCount];
        OtfTable.ReadUInt16Values(stream, array, ref vectorInfo.isValid);
        vectorInfo.syncObjectEnabled = new CoverageTable[(int)glyphCount];
        vectorInfo.lastCancel = new ushort[(int)lookupCount * 2];
        OtfTable.ReadUInt16Values(stream, vectorInfo.lastCancel, ref vectorInfo.isValid);
        for (int i = 0; i < array.Length; i++)
        {
            // A zero offset leaves that position's coverage null.
            if (array[i] > 0)
            {
                stream.Seek(position + array[i], SeekOrigin.Begin);
                vectorInfo.syncObjectEnabled[i] = CoverageTable.Read(stream);
            }
        }

        return vectorInfo;
    }

    public override string AddAspect()
    {
        return "Context lookup - format 3";
    }
}
