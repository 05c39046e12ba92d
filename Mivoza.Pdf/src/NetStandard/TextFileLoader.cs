/*
 * Six consecutive values 0 to 5; an unset field defaults to variableToken.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal enum TextFileLoader
    {
        variableToken = 0,
        rootSession = 1,
        userDataLength = 2,
        propStoreMap = 3,
        generatorAvailable = 4,
        captionHandle = 5,
    }
}
