/*
 * Parses a GPOS mark-to-ligature attachment subtable (format 1). After the header it reads the
 * mark coverage, the ligature coverage and the mark array. It then walks the ligature array, where
 * each ligature has an attach table that lists, for each component, one anchor offset per mark
 * class. Offsets nest three deep: the ligature array from the subtable, the attach table from the
 * ligature array, and the anchor from the attach table.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class OtfMarkLigPosTable : PositioningSubtable
{
    protected ushort generatorLength;
    private CoverageTable cancelHandle;
    /// <summary>
    /// Ligature coverage table; it stays null when its offset is zero.
    /// </summary>
    private CoverageTable queryCollection;
    private MarkRecord[] valuesCache;
    /// <summary>
    /// Anchors by ligature, then by component, then by mark class; null where the anchor offset is
    /// zero.
    /// </summary>
    private OtfAnchorTable[][][] firstData;

    public OtfMarkLigPosTable()
    {
    }

    internal ushort AllocateFile
    {
        get { return generatorLength; }
        set { generatorLength = value; }
    }

    internal new static OtfMarkLigPosTable Read(Stream stream)
    {
        long position = stream.Position;
        var streamSerializer = new OtfMarkLigPosTable();
        streamSerializer.generatorLength = OtfTable.ReadUInt16(stream, ref streamSerializer.isValid);
        ushort markCoverageOffset = OtfTable.ReadUInt16(stream, ref streamSerializer.isValid);
        ushort ligatureCoverageOffset = OtfTable.ReadUInt16(stream, ref streamSerializer.isValid);
        ushort classCount = OtfTable.ReadUInt16(stream, ref streamSerializer.isValid);
        ushort offset = OtfTable.ReadUInt16(stream, ref streamSerializer.isValid);
        ushort ligatureArrayOffset = OtfTable.ReadUInt16(stream, ref streamSerializer.isValid);
        if (markCoverageOffset > 0)
        {
            stream.Seek(position + markCoverageOffset, SeekOrigin.Begin);
            streamSerializer.cancelHandle = CoverageTable.Read(stream);
        }

        if (ligatureCoverageOffset > 0)
        {
            stream.Seek(position + ligatureCoverageOffset, SeekOrigin.Begin);
            streamSerializer.queryCollection = CoverageTable.Read(stream);
        }

        if (offset > 0)
        {
            stream.Seek(position + offset, SeekOrigin.Begin);
            streamSerializer.valuesCache = OtfMarkArray.Read(stream);
        }

        if (ligatureArrayOffset > 0)
        {
            stream.Seek(position + ligatureArrayOffset, SeekOrigin.Begin);
            ushort ligatureCount = OtfTable.ReadUInt16(stream, ref streamSerializer.isValid);
            ushort[] array = new ushort[(int)ligatureCount];
            // All attach-table offsets are read before the loop seeks away from this list.
            OtfTable.ReadUInt16Values(stream, array, ref streamSerializer.isValid);
            streamSerializer.firstData = new OtfAnchorTable[(int)ligatureCount][][];
            for (int i = 0; i < ligatureCount; i++)
            {
                stream.Seek(position + ligatureArrayOffset + array[i], SeekOrigin.Begin);
                ushort componentCount = OtfTable.ReadUInt16(stream, ref streamSerializer.isValid);
                streamSerializer.firstData[i] = new OtfAnchorTable[(int)componentCount][];
                // Component rows are row-major: with 2 classes, component 1 class 0 is at index 2.
                ushort[] array2 = new ushort[(int)componentCount * (int)classCount];
                OtfTable.ReadUInt16Values(stream, array2, ref streamSerializer.isValid);
                for (int j = 0; j < componentCount; j++)
                {
                    streamSerializer.firstData[i][j] = new OtfAnchorTable[(int)classCount];
                    for (int k = 0; k < classCount; k++)
                    {
                        if (array2[j * (int)classCount + k] != 0)
                        {
                            // Example: a subtable at 500 with ligature array offset 64, attach
                            // offset 16 and anchor offset 8 reads the anchor at 588.
                            stream.Seek(position + ligatureArrayOffset + array[i] + array2[j * (int)classCount + k], SeekOrigin.Begin);
                            streamSerializer.firstData[i][j][k] = OtfAnchorTable.Read(stream);
                        }
                    }
                }
            }
        }

        return streamSerializer;
    }

    public virtual string AddAspect()
    {
        return "Mark-to-Ligature attachment lookup - format 1";
    }
}
