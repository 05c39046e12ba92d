using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

/// <summary>
/// Extension positioning subtable, which points on to a subtable of another lookup type through a
/// 32-bit offset.
/// </summary>
internal class OtfExtensionPosTable : SubstitutionSubtable
{
    public OtfExtensionPosTable()
    {
    }

    internal static PositioningSubtable CheckTreeNode(Stream variableToken, OtfGposTable rootSession, out ushort userDataLength)
    {
        long position = variableToken.Position;
        bool generatorAvailable = true;
        // The format word is read only to skip over it.
        OtfTable.ReadUInt16(variableToken, ref generatorAvailable);
        userDataLength = OtfTable.ReadUInt16(variableToken, ref generatorAvailable);
        // The offset is 32 bits, unlike the 16-bit offsets elsewhere, and counts from the start of
        // this subtable.
        uint offset = OtfTable.ReadUInt32(variableToken, ref generatorAvailable);
        variableToken.Seek(position + offset, SeekOrigin.Begin);
        switch (userDataLength)
        {
            case 1:
                return OtfSinglePosTable.CheckTreeNode(variableToken);
            case 2:
                return OtfPairPosTable.CheckTreeNode(variableToken);
            case 3:
                return CursiveAttachmentSubtable.CheckTreeNode(variableToken);
            case 4:
                return OtfMarkBasePosTable.CheckTreeNode(variableToken);
            case 5:
                return OtfMarkLigPosTable.CheckTreeNode(variableToken);
            case 6:
                return OtfMarkMarkPosTable.CheckTreeNode(variableToken);
            case 7:
                return OtfContextPosTable.CheckTreeNode(variableToken, rootSession);
            case 8:
                return OtfChainContextPosTable.CheckTreeNode(variableToken, rootSession);
            // An unknown wrapped type returns null, while the type is still passed out.
            default:
                return null;
        }
    }

    public virtual string AddAspect()
    {
        return "Extension positioning lookup";
    }
}
