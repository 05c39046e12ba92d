/*
 * Declares three enums: a two-value choice, a bit-flag set, and a level scale whose members come
 * in four equal-valued pairs.
 */
namespace Mivoza.Pdf.NetStandard
{
    enum DatabaseSerializer
    {
        variableToken = 0,
        rootSession = 1
    }
    [System.Flags]
    enum LookupFlags
    {
        variableToken = 1,
        rootSession = 2,
        userDataLength = 4,
        propStoreMap = 8,
        generatorAvailable = 16,
        /// <summary>
        /// 65280 is 0xFF00, which covers bits 8 to 15, so it never overlaps the five single-bit
        /// members above.
        /// </summary>
        captionHandle = 65280
    }
    enum ZlibCompressionLevel
    {
        variableToken = 0,
        rootSession = 0,
        userDataLength = 1,
        propStoreMap = 1,
        generatorAvailable = 2,
        captionHandle = 3,
        urlHandle = 4,
        propStoreInstance = 5,
        activeHandler = 6,
        parentQuery = 6,
        dataAvailable = 7,
        nextContainer = 8,
        categoryHandle = 9,
        idCount = 9
    }
}
