using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

/// <summary>
/// Base type for chaining context positioning subtables (lookup type 8); the format word selects
/// the concrete subclass.
/// </summary>
internal class OtfChainContextPosTable : PositioningSubtable
{
    protected ushort generatorLength;
    private OtfGposTable timerInstance;

    public OtfChainContextPosTable()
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

    internal static OtfChainContextPosTable Read(Stream stream, OtfGposTable gposTable)
    {
        OtfChainContextPosTable xmlFileInfo = null;
        bool formatValid = true;
        // The format is only peeked at; the stream is stepped back 2 bytes so the chosen parser
        // reads it again as its own first field.
        ushort format = OtfTable.ReadUInt16(stream, ref formatValid);
        if (formatValid)
        {
            stream.Seek(-2L, SeekOrigin.Current);
            switch (format)
            {
                case 1:
                    xmlFileInfo = OtfChainContextPosFormat1.ReduceForm(stream);
                    break;
                case 2:
                    xmlFileInfo = ChainedContextPositioningFormat2.AllocateSelection(stream);
                    break;
                case 3:
                    xmlFileInfo = ChainedContextPositioningFormat3.UpdateStub(stream);
                    break;
            }
        }

        if (xmlFileInfo != null)
        {
            xmlFileInfo.timerInstance = gposTable;
        }

        return xmlFileInfo;
    }

    public virtual string AddAspect()
    {
        return "Chained context lookup";
    }
}
