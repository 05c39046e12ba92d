using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

/// <summary>
/// A positioning lookup that parses each of its subtables by the lookup type.
/// </summary>
internal class PositioningLookup : LookupTable
{
    private PositioningSubtable[] captionInitialized;

    internal PositioningLookup()
    {
    }

    internal PositioningSubtable[] DisableIcon
    {
        get { return captionInitialized; }
    }

    internal new static PositioningLookup CheckTreeNode(Stream variableToken, int rootSession, OtfGposTable userDataLength)
    {
        long position = variableToken.Position;
        var componentEventArgs = new PositioningLookup();
        // A positive length marks the lookup invalid when it would run past the end of the stream;
        // zero or less skips the check.
        if (rootSession > 0)
        {
            componentEventArgs.IsValid = position + rootSession <= variableToken.Length;
        }

        // Fills in the lookup type and subtable offsets used by the loop below.
        LookupTable.HidePage(componentEventArgs, variableToken);
        componentEventArgs.captionInitialized = new PositioningSubtable[componentEventArgs.rootQuery.Length];
        for (int i = 0; i < componentEventArgs.rootQuery.Length; i++)
        {
            // Subtable offsets are relative to the lookup start.
            variableToken.Seek(position + componentEventArgs.rootQuery[i], SeekOrigin.Begin);
            ushort queryID = componentEventArgs.queryID;
            switch (queryID)
            {
                case 1:
                    componentEventArgs.captionInitialized[i] = OtfSinglePosTable.CheckTreeNode(variableToken);
                    break;
                case 2:
                    componentEventArgs.captionInitialized[i] = OtfPairPosTable.CheckTreeNode(variableToken);
                    break;
                case 3:
                    componentEventArgs.captionInitialized[i] = CursiveAttachmentSubtable.CheckTreeNode(variableToken);
                    break;
                case 4:
                    componentEventArgs.captionInitialized[i] = OtfMarkBasePosTable.CheckTreeNode(variableToken);
                    break;
                case 5:
                    componentEventArgs.captionInitialized[i] = OtfMarkLigPosTable.CheckTreeNode(variableToken);
                    break;
                case 6:
                    componentEventArgs.captionInitialized[i] = OtfMarkMarkPosTable.CheckTreeNode(variableToken);
                    break;
                case 7:
                    componentEventArgs.captionInitialized[i] = OtfContextPosTable.CheckTreeNode(variableToken, userDataLength);
                    break;
                case 8:
                    componentEventArgs.captionInitialized[i] = OtfChainContextPosTable.CheckTreeNode(variableToken, userDataLength);
                    break;
                // Type 9 unwraps an extension subtable; the wrapped type returned through the out
                // value is not used.
                case 9:
                    {
                        ushort extensionType;
                        componentEventArgs.captionInitialized[i] = OtfExtensionPosTable.CheckTreeNode(variableToken, userDataLength, out extensionType);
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
