/*
 * Declares plain counting enums, bit-flag sets, and one large table of fixed 32-bit codes in
 * FeatureTag. Most enums here number their members from 0 in steps of one. MethodOptions,
 * FeatureTag and TiffCompression instead pin each member to a specific value, and OptionsService
 * uses single bits. None of these types has behaviour, so the numbers themselves are the contract:
 * renumbering a member changes the meaning of every int already stored or compared against it.
 */
namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Members run from 0 to 4, so default(FileFactory), the value an unset field holds, is
    /// variableToken.
    /// </summary>
    enum FileFactory
    {
        variableToken = 0,
        rootSession = 1,
        userDataLength = 2,
        propStoreMap = 3,
        generatorAvailable = 4
    }
    /// <summary>
    /// Members run from 0 to 3, and variableToken, being 0, is also what an unset field of this
    /// type holds.
    /// </summary>
    enum FormConverter
    {
        variableToken = 0,
        rootSession = 1,
        userDataLength = 2,
        propStoreMap = 3
    }
    /// <summary>
    /// Members are declared out of numeric order. 257 and 258 follow 256, and 4097 follows 4096, so
    /// sorted by value they read 9, 12, 256, 257, 258, 4096, 4097. No member is 0, so
    /// default(MethodOptions) has no name.
    /// </summary>
    enum MethodOptions
    {
        variableToken = 9,
        rootSession = 12,
        userDataLength = 4096,
        propStoreMap = 256,
        generatorAvailable = 257,
        captionHandle = 258,
        urlHandle = 4097
    }
    /// <summary>
    /// Only 0 and 1 are named, but casting any other int to this type still compiles and yields an
    /// unnamed value.
    /// </summary>
    enum NetworkHelper
    {
        variableToken = 0,
        rootSession = 1
    }
    /// <summary>
    /// Uses the same 0-to-4 numbering as FileFactory, but the two are separate types, so moving a
    /// value between them takes an explicit cast.
    /// </summary>
    enum NodeDictionary
    {
        variableToken = 0,
        rootSession = 1,
        userDataLength = 2,
        propStoreMap = 3,
        generatorAvailable = 4
    }
    /// <summary>
    /// The largest code, firstData at 2053468783, is still below int.MaxValue of 2147483647, so the
    /// default int underlying type holds every member. Members are listed in ascending value except
    /// captionCollection, handlerDisposed and messageID, which each follow a larger value. No two
    /// members share a value, so Enum.GetName and ToString return a single name for each code.
    /// </summary>
    enum FeatureTag
    {
        /// <summary>
        /// These values are exact codes, not positions: moving a member within the list is
        /// harmless, but editing a number changes what any stored or compared int means.
        /// </summary>
        variableToken = 1633774708,
        rootSession = 1633842790,
        /// <summary>
        /// userDataLength and propStoreMap sit only 7 and 13 above rootSession, much closer
        /// together than most neighbouring codes.
        /// </summary>
        userDataLength = 1633842797,
        propStoreMap = 1633842803,
        generatorAvailable = 1634103907,
        captionHandle = 1634429038,
        urlHandle = 1651275622,
        propStoreInstance = 1651275629,
        activeHandler = 1651275635,
        parentQuery = 1667329140,
        dataAvailable = 1667330917,
        nextContainer = 1667460464,
        categoryHandle = 1667654002,
        idCount = 1667916660,
        parentGenerator = 1668049255,
        generatorLength = 1668309876,
        filterList = 1668313968,
        firstUri = 1668511592,
        sessionCollection = 1668641395,
        /// <summary>
        /// A run of nine consecutive codes starts here, 1668689969 to 1668689977. The next run
        /// begins at 1668690224, 255 above this run's start.
        /// </summary>
        nextVersion = 1668689969,
        captionInstance = 1668689970,
        activeAddress = 1668689971,
        reasonHeader = 1668689972,
        generator = 1668689973,
        parentValues = 1668689974,
        lastWrapper = 1668689975,
        colorDisposed = 1668689976,
        colorSet = 1668689977,
        /// <summary>
        /// From here, runs of ten consecutive codes start 256 apart: 1668690224, 1668690480,
        /// 1668690736 and so on up to 1668692272. Each run ends 246 unused values before the next
        /// begins. A new code inside a run must not reuse a neighbour's value.
        /// </summary>
        windowLength = 1668690224,
        versionHandle = 1668690225,
        activeId = 1668690226,
        variableInitialized = 1668690227,
        currentManager = 1668690228,
        optionsPosition = 1668690229,
        syncObjectHeader = 1668690230,
        categorySet = 1668690231,
        addressMap = 1668690232,
        activeUrl = 1668690233,
        /// <summary>
        /// This second run of ten starts at 1668690480, which is windowLength's 1668690224 plus
        /// 256.
        /// </summary>
        childHandler = 1668690480,
        previousPropStore = 1668690481,
        namesMap = 1668690482,
        timerSet = 1668690483,
        categoryList = 1668690484,
        categoryEnabled = 1668690485,
        childUri = 1668690486,
        childGenerator = 1668690487,
        propStoreInitialized = 1668690488,
        dataInstance = 1668690489,
        lockEnabled = 1668690736,
        nodeCollection = 1668690737,
        handlerLength = 1668690738,
        currentReason = 1668690739,
        colorCollection = 1668690740,
        keywordsCollection = 1668690741,
        captionDisposed = 1668690742,
        timerHandle = 1668690743,
        activeSession = 1668690744,
        propStoreCache = 1668690745,
        nextAddress = 1668690992,
        rootFont = 1668690993,
        rootPath = 1668690994,
        keywordsAvailable = 1668690995,
        parentUrl = 1668690996,
        categoryMap = 1668690997,
        previousFilter = 1668690998,
        nodeInstance = 1668690999,
        rootUrl = 1668691000,
        versionMap = 1668691001,
        /// <summary>
        /// The run starts at 1668691248, which is 256 above nextAddress's 1668690992, and ends at
        /// childPropStore's 1668691257.
        /// </summary>
        reasonInstance = 1668691248,
        userDataCount = 1668691249,
        parentReason = 1668691250,
        firstVersion = 1668691251,
        currentCancel = 1668691252,
        firstVariable = 1668691253,
        containerAvailable = 1668691254,
        windowID = 1668691255,
        fontCollection = 1668691256,
        childPropStore = 1668691257,
        managerAvailable = 1668691504,
        firstCancel = 1668691505,
        syncObjectList = 1668691506,
        dataDisposed = 1668691507,
        reasonID = 1668691508,
        valuesList = 1668691509,
        childSession = 1668691510,
        lastCategory = 1668691511,
        currentWrapper = 1668691512,
        lineMap = 1668691513,
        idCollection = 1668691760,
        lastData = 1668691761,
        previousUri = 1668691762,
        nextTimer = 1668691763,
        nextReason = 1668691764,
        outputInstance = 1668691765,
        optionsHandle = 1668691766,
        colorInstance = 1668691767,
        versionCache = 1668691768,
        timerDisposed = 1668691769,
        /// <summary>
        /// This run covers 1668692016 to 1668692025. The final run of the series starts 256 later,
        /// at pathID.
        /// </summary>
        childFilter = 1668692016,
        firstLine = 1668692017,
        linePosition = 1668692018,
        uriDisposed = 1668692019,
        rootVariable = 1668692020,
        log = 1668692021,
        lastNames = 1668692022,
        queryMap = 1668692023,
        firstValues = 1668692024,
        uriCollection = 1668692025,
        pathID = 1668692272,
        pathHeader = 1668692273,
        syncObjectMap = 1668692274,
        nodeLength = 1668692275,
        nextNames = 1668692276,
        reasonDisposed = 1668692277,
        activeUserData = 1668692278,
        handlerPosition = 1668692279,
        generatorToken = 1668692280,
        nextFilter = 1668692281,
        /// <summary>
        /// 1664249955 is lower than nextFilter's 1668692281 above, so ascending order restarts here
        /// and continues to firstData, broken only once more at messageID.
        /// </summary>
        captionCollection = 1664249955,
        handlerDisposed = 1664250723,
        reason = 1684632436,
        pathDisposed = 1684826471,
        captionList = 1684959085,
        wrapperHeader = 1685351539,
        currentGenerator = 1702391924,
        rootCategory = 1717660788,
        urlHeader = 1718185522,
        /// <summary>
        /// This code is consecutive with urlHeader's 1718185522.
        /// </summary>
        captionInitialized = 1718185523,
        logCollection = 1718185569,
        captionLength = 1718378851,
        pathAvailable = 1718772067,
        queryHeader = 1719101796,
        syncObjectCount = 1751215206,
        namePosition = 1751215214,
        keywordsMap = 1751215220,
        versionPosition = 1751741300,
        dataSet = 1751871073,
        nextFont = 1751935335,
        previousAddress = 1752065900,
        childManager = 1752132207,
        versionInstance = 1752656228,
        outputLength = 1768843636,
        lastCaption = 1769172844,
        /// <summary>
        /// propStoreDisposed equals ScriptTag.nextNames numerically. Converting between the two
        /// enums through int keeps the number but not the name.
        /// </summary>
        propStoreDisposed = 1769234796,
        wrapperAvailable = 1784769652,
        nameToken = 1785739064,
        variableInstance = 1785739315,
        containerDisposed = 1785739568,
        /// <summary>
        /// 1785737268 is below nameToken's 1785739064 and the two codes after it, so this member
        /// breaks the ascending order.
        /// </summary>
        messageID = 1785737268,
        parentNames = 1801810542,
        wrapperEnabled = 1818649188,
        dataCount = 1818847073,
        containerHandle = 1818914159,
        fontLength = 1819178349,
        sessionToken = 1819239276,
        currentNode = 1819570785,
        managerSet = 1819570797,
        firstManager = 1835102827,
        messageCount = 1835361330,
        colorToken = 1835361385,
        rootReason = 1835496043,
        rootWindow = 1835756907,
        manager = 1836279156,
        categoryID = 1851878516,
        logCount = 1852597099,
        variableDisposed = 1853188980,
        userDataEnabled = 1853189490,
        activeTimer = 1869509997,
        containerCache = 1869636196,
        addressSet = 1869767790,
        parentUri = 1869770349,
        currentSyncObject = 1885432948,
        childCaption = 1885561200,
        nodeList = 1886088801,
        firstKeywords = 1886287213,
        pathList = 1886545254,
        sessionCache = 1886545267,
        filterHandle = 1886614630,
        lockCache = 1886614643,
        fontList = 1886873956,
        fontCount = 1903651172,
        namesInstance = 1918987876,
        activeWrapper = 1919118452,
        propStoreCollection = 1919644262,
        managerLength = 1919707495,
        firstPath = 1919969382,
        valuesCount = 1920229988,
        messageToken = 1920232545,
        reasonCount = 1920232557,
        optionsCollection = 1920295545,
        queryInitialized = 1920365166,
        timerList = 1935764596,
        syncObjectPosition = 1936289382,
        outputHeader = 1936292453,
        fontMap = 1936548720,
        pathCount = 1936552044,
        /// <summary>
        /// This is another run, of nine codes from 1936928817 to 1936928825. childCancel to
        /// idInstance then fill 1936929072 to 1936929081, and pathToken at 1936929328 is 256 above
        /// childCancel, matching the spacing of the runs above.
        /// </summary>
        categoryInitialized = 1936928817,
        firstNames = 1936928818,
        parentAddress = 1936928819,
        childLock = 1936928820,
        optionsAvailable = 1936928821,
        namesToken = 1936928822,
        currentPropStore = 1936928823,
        optionsList = 1936928824,
        namesDisposed = 1936928825,
        childCancel = 1936929072,
        uri = 1936929073,
        reasonSet = 1936929074,
        activeLog = 1936929075,
        valuesPosition = 1936929076,
        handlerEnabled = 1936929077,
        lastPath = 1936929078,
        currentCaption = 1936929079,
        childData = 1936929080,
        idInstance = 1936929081,
        pathToken = 1936929328,
        timerInstance = 1936946297,
        containerHeader = 1937007464,
        logCache = 1937072755,
        nextLock = 1937076339,
        lastUserData = 1937208168,
        queryCount = 1953068140,
        fontHeader = 1953131887,
        lastKeywords = 1953390957,
        parentLine = 1953396077,
        lastHandler = 1953653092,
        lastCancel = 1953982820,
        timerCount = 1970170211,
        logLength = 1986096244,
        syncObjectEnabled = 1986098293,
        containerInitialized = 1986359924,
        pathInitialized = 1986552172,
        childFont = 1986686319,
        cancelHandle = 1986752097,
        generatorInstance = 1986753134,
        valuesCache = 1987076460,
        previousColor = 1987212338,
        queryCollection = 1987212402,
        /// <summary>
        /// Because the underlying type is int, a code above 2147483647 cannot be added unless the
        /// enum declares a wider underlying type.
        /// </summary>
        firstData = 2053468783
    }
    [System.Flags]
    enum OptionsService
    {
        variableToken = 1,
        rootSession = 2,
        userDataLength = 4,
        propStoreMap = 8
    }
    enum PackageStack
    {
        variableToken = 0,
        rootSession = 1,
        userDataLength = 2,
        propStoreMap = 3
    }
    /// <summary>
    /// Members run 0 to 5 in declaration order, so relational comparisons such as &lt; between
    /// values follow that order.
    /// </summary>
    enum PackageToken
    {
        variableToken = 0,
        rootSession = 1,
        userDataLength = 2,
        propStoreMap = 3,
        generatorAvailable = 4,
        captionHandle = 5
    }
    /// <summary>
    /// Numbering starts at 1, so default(TiffCompression), which is 0, matches no named member. The
    /// last two members leave the 1-to-8 run: 32946 is 0x80B2 and 32773 is 0x8005.
    /// </summary>
    enum TiffCompression
    {
        variableToken = 1,
        rootSession = 2,
        userDataLength = 3,
        propStoreMap = 4,
        generatorAvailable = 5,
        captionHandle = 6,
        urlHandle = 7,
        propStoreInstance = 8,
        activeHandler = 32946,
        parentQuery = 32773
    }
    [System.Flags]
    enum PaneSerializer
    {
        variableToken = 0,
        rootSession = 1,
        userDataLength = 2,
        propStoreMap = 3,
        generatorAvailable = 4,
        captionHandle = 5,
        urlHandle = 6
    }
}
