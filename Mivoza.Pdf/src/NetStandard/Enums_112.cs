/*
 * Declares an interface that extends EditorHelper, a struct that holds only constants, and two
 * small counting enums. The constants mix short and int types. The struct has no instance state,
 * and C# only lets constants be read through the type, as in PathEditor.variableToken, never
 * through a value.
 */
namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Extends EditorHelper with two more lookups and two builders that take and return a
    /// ImageDataBlock.
    /// </summary>
    interface PathDictionary : EditorHelper
    {
        int BuildContext { get; }
        int JoinEditor { get; }
        /// <summary>
        /// This repeats EditorHelper.ConnectPane with the same signature, so it hides the inherited
        /// declaration. An implementer can satisfy both with one public method, or give each its
        /// own body through explicit implementation.
        /// </summary>
        ConnectionManager ConnectPane(int variableToken, int rootSession);
        /// <summary>
        /// DeployContext and LoadStream take the same parameter list and return the same type, so
        /// an implementer can tell them apart only by name.
        /// </summary>
        ImageDataBlock DeployContext(
          int variableToken,
          int rootSession,
          int userDataLength,
          ConnectionManager propStoreMap,
          ImageDataBlock generatorAvailable);
        ImageDataBlock LoadStream(
          int variableToken,
          int rootSession,
          int userDataLength,
          ConnectionManager propStoreMap,
          ImageDataBlock generatorAvailable);
    }
    internal struct PathEditor
    {
        /// <summary>
        /// These negative values are typed short; comparing them with an int widens them without
        /// loss, so -173 stays -173.
        /// </summary>
        internal const short variableToken = -173;
        internal const short rootSession = -174;
        internal const short userDataLength = -156;
        internal const short propStoreMap = -157;
        internal const short generatorAvailable = -39;
        internal const short captionHandle = -110;
        /// <summary>
        /// urlHandle and propStoreInstance are both 2 but are typed short and int, so passing them
        /// to overloaded methods can select different overloads.
        /// </summary>
        internal const short urlHandle = 2;
        internal const int propStoreInstance = 2;
        internal const int activeHandler = 1;
        internal const int parentQuery = 38;
        /// <summary>
        /// 65535 is above short.MaxValue of 32767, so these three constants could not be declared
        /// short like their negative neighbours.
        /// </summary>
        internal const int dataAvailable = 65535;
        internal const int nextContainer = 65535;
        internal const short categoryHandle = -169;
        internal const short idCount = -168;
        internal const short parentGenerator = -161;
        internal const short generatorLength = -160;
        internal const short filterList = -159;
        internal const int firstUri = 65535;
        internal const short sessionCollection = -163;
        internal const short nextVersion = -164;
        internal const short captionInstance = 1;
        internal const short activeAddress = -162;
        internal const int reasonHeader = 0;
        internal const int generator = 1;
        internal const int parentValues = 2;
        internal const int lastWrapper = 8;
        internal const int colorDisposed = 1;
        internal const int colorSet = 4;
        internal const int windowLength = 2;
        internal const int versionHandle = 16;
        internal const short activeId = -175;
        internal const short variableInitialized = -177;
        internal const short currentManager = -109;
        internal const short optionsPosition = -111;
        internal const short syncObjectHeader = 6;
        internal const short categorySet = -112;
        internal const int addressMap = 31;
        internal const int activeUrl = 3;
        internal const int childHandler = 7;
        internal const int previousPropStore = 5;
        internal const int namesMap = 0;
        internal const int timerSet = 1;
        internal const int categoryList = 2;
        internal const int categoryEnabled = 0;
        internal const int childUri = 7;
        internal const short childGenerator = -171;
    }
    /// <summary>
    /// Three members numbered 0 to 2. PluginProvider below follows the same scheme up to 4.
    /// </summary>
    enum PathStack
    {
        variableToken = 0,
        rootSession = 1,
        userDataLength = 2
    }
    enum PluginProvider
    {
        variableToken = 0,
        rootSession = 1,
        userDataLength = 2,
        propStoreMap = 3,
        generatorAvailable = 4
    }
}
