namespace Mivoza.Pdf.NetStandard;

/// <summary>
/// Positioning lookup type numbers 1 to 9, matching the cases in the lookup parser.
/// </summary>
internal class OtfGposLookupType
{
    internal const ushort variableToken = 1;
    internal const ushort rootSession = 2;
    internal const ushort userDataLength = 3;
    internal const ushort propStoreMap = 4;
    internal const ushort generatorAvailable = 5;
    internal const ushort captionHandle = 6;
    internal const ushort urlHandle = 7;
    internal const ushort propStoreInstance = 8;
    internal const ushort activeHandler = 9;

    public OtfGposLookupType()
    {
    }
}
