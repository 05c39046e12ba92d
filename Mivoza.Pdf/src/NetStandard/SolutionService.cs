namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// The values run consecutively from 0 to 31, so the member count is used as a dense index
    /// range. A numeric value can be shared by two names, in which case ToString and parsing return
    /// only one of them.
    /// </summary>
    internal enum SolutionService
    {
        variableToken = 0,
        rootSession = 1,
        userDataLength = 2,
        propStoreMap = 3,
        generatorAvailable = 4,
        captionHandle = 5,
        urlHandle = 6,
        propStoreInstance = 7,
        activeHandler = 8,
        parentQuery = 9,
        dataAvailable = 10,
        nextContainer = 11,
        categoryHandle = 12,
        idCount = 13,
        parentGenerator = 14,
        generatorLength = 15,
        filterList = 16,
        firstUri = 17,
        sessionCollection = 18,
        nextVersion = 19,
        captionInstance = 20,
        activeAddress = 21,
        reasonHeader = 22,
        generator = 23,
        parentValues = 24,
        lastWrapper = 25,
        colorDisposed = 26,
        colorSet = 27,
        windowLength = 28,
        versionHandle = 29,
        activeId = 30,
        variableInitialized = 31
    }
}
