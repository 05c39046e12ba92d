/*
 * Holds compile-time int constants with no behaviour.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal static class WindowProvider
    {
        internal const int variableToken = 15;
        /// <summary>
        /// Equals variableToken (15); comparisons cannot tell them apart.
        /// </summary>
        internal const int rootSession = 15;
        internal const int userDataLength = 0;
        internal const int propStoreMap = 1;
        internal const int generatorAvailable = 2;
        internal const int captionHandle = -2;
        internal const int urlHandle = -3;
        internal const int propStoreInstance = -5;
        /// <summary>
        /// 16384 is 1 &lt;&lt; 14; parentQuery's 1024 is 1 &lt;&lt; 10.
        /// </summary>
        internal const int activeHandler = 16384;
        internal const int parentQuery = 1024;
    }
}
