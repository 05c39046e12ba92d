/*
 * Parses a GPOS mark-to-base attachment subtable (format 1). Read takes the six header words, then
 * seeks from the subtable start to the mark coverage, base coverage, mark array and base array.
 * The base array is a matrix of anchor offsets, one row per base glyph and one column per mark
 * class. Its anchors are read relative to the base array start.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class OtfMarkBasePosTable : PositioningSubtable
{
    protected ushort generatorLength;
    /// <summary>
    /// Mark and base coverage tables, each null when its offset is zero.
    /// </summary>
    private CoverageTable cancelHandle;
    private CoverageTable generatorInstance;
    private MarkRecord[] valuesCache;
    /// <summary>
    /// Anchors by base, then by class; a zero offset leaves a null cell.
    /// </summary>
    private OtfAnchorTable[][] previousColor;

    public OtfMarkBasePosTable()
    {
    }

    internal ushort AllocateFile
    {
        get { return generatorLength; }
        set { generatorLength = value; }
    }

    internal new static OtfMarkBasePosTable Read(Stream stream)
    {
        long position = stream.Position;
        var viewEditor = new OtfMarkBasePosTable();
        viewEditor.generatorLength = OtfTable.ReadUInt16(stream, ref viewEditor.isValid);
        ushort markCoverageOffset = OtfTable.ReadUInt16(stream, ref viewEditor.isValid);
        ushort baseCoverageOffset = OtfTable.ReadUInt16(stream, ref viewEditor.isValid);
        ushort classCount = OtfTable.ReadUInt16(stream, ref viewEditor.isValid);
        ushort offset = OtfTable.ReadUInt16(stream, ref viewEditor.isValid);
        ushort baseArrayOffset = OtfTable.ReadUInt16(stream, ref viewEditor.isValid);
        if (markCoverageOffset > 0)
        {
            stream.Seek(position + markCoverageOffset, SeekOrigin.Begin);
            viewEditor.cancelHandle = CoverageTable.Read(stream);
        }

        if (baseCoverageOffset > 0)
        {
            stream.Seek(position + baseCoverageOffset, SeekOrigin.Begin);
            viewEditor.generatorInstance = CoverageTable.Read(stream);
        }

        if (offset > 0)
        {
            stream.Seek(position + offset, SeekOrigin.Begin);
            viewEditor.valuesCache = OtfMarkArray.Read(stream);
        }

        if (baseArrayOffset > 0)
        {
            stream.Seek(position + baseArrayOffset, SeekOrigin.Begin);
            ushort baseCount = OtfTable.ReadUInt16(stream, ref viewEditor.isValid);
            // Row-major matrix: with 3 classes, base 2 class 1 sits at 2*3+1 = 7.
            ushort[] array = new ushort[(int)baseCount * (int)classCount];
            OtfTable.ReadUInt16Values(stream, array, ref viewEditor.isValid);
            viewEditor.previousColor = new OtfAnchorTable[(int)baseCount][];
            for (int i = 0; i < baseCount; i++)
            {
                // With classCount zero, each row is an empty array.
                viewEditor.previousColor[i] = new OtfAnchorTable[(int)classCount];
                for (int j = 0; j < classCount; j++)
                {
                    if (array[i * (int)classCount + j] != 0)
                    {
                        // Anchor offsets count from the base array, not the subtable, so
                        // baseArrayOffset is added.
                        stream.Seek(position + baseArrayOffset + array[i * (int)classCount + j], SeekOrigin.Begin);
                        viewEditor.previousColor[i][j] = OtfAnchorTable.Read(stream);
                    }
                }
            }
        }

        return viewEditor;
    }

    public virtual string AddAspect()
    {
        return "Mark-to-Base attachment lookup - format 1";
    }
}
