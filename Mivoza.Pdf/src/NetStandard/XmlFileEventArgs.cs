/*
 * A struct holding only int constants and no instance fields, so any instance carries no data and
 * the values are read through the type name.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal struct XmlFileEventArgs
    {
        internal const int variableToken = 1651532643;
        internal const int rootSession = 1919251299;
        internal const int userDataLength = 1667523942;
        internal const int propStoreMap = 1668246642;
        internal const int generatorAvailable = 1668112752;
        internal const int captionHandle = 1785737827;
        /// <summary>
        /// urlHandle, dataAvailable and filterList all equal 0, so a value of 0 cannot be traced
        /// back to one of these names.
        /// </summary>
        internal const int urlHandle = 0;
        internal const int propStoreInstance = 17;
        internal const int activeHandler = 16;
        /// <summary>
        /// parentQuery and firstUri both equal 1.
        /// </summary>
        internal const int parentQuery = 1;
        internal const int dataAvailable = 0;
        internal const int nextContainer = 1919251300;
        internal const int categoryHandle = 1718909296;
        internal const int idCount = 1785737760;
        internal const int parentGenerator = 1768449138;
        /// <summary>
        /// Small values such as 7, 16, 17 and 256 mix with large positive ones; all stay below
        /// int.MaxValue, 2147483647.
        /// </summary>
        internal const int generatorLength = 7;
        internal const int filterList = 0;
        internal const int firstUri = 1;
        internal const int sessionCollection = 256;
        internal const int nextVersion = 1685074537;
        internal const int captionInstance = 1785737832;
        internal const int activeAddress = 1783636000;
        internal const int reasonHeader = 1885564018;
        internal const int generator = 1920099697;
        internal const int parentValues = 1919251232;
        internal const int lastWrapper = 1970433056;
        internal const int colorDisposed = 1970628964;
        internal const int colorSet = 1969843814;
        internal const int windowLength = 1969451892;
        internal const int versionHandle = 2020437024;
    }
}
