/*
 * Values run from -1 to 6, so default(ToolbarInfo) is rootSession, not variableToken.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal enum ToolbarInfo
    {
        variableToken = -1,
        rootSession = 0,
        userDataLength = 1,
        propStoreMap = 2,
        generatorAvailable = 3,
        captionHandle = 4,
        urlHandle = 5,
        propStoreInstance = 6,
    }
}
