/*
 * Holds plain data records with internal fields and no behavior; all fields start at zero or
 * false.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal class AddinStack
    {
        internal int variableToken;
        internal int rootSession;
        internal int userDataLength;
        internal int propStoreMap;
        internal int generatorAvailable;
    }
    
    internal class Selection
    {
        internal int rootSession;
        internal int generatorAvailable;
        internal int captionHandle;
        internal int urlHandle;
        internal int propStoreInstance;

        /// <summary>
        /// Each of these three arrays has four slots, allocated with every Selection.
        /// </summary>
        internal bool[] variableToken = new bool[4];
        internal int[] userDataLength = new int[4];
        internal int[] propStoreMap = new int[4];
    }
    
    internal class ProcessCollection
    {
        /// <summary>
        /// Two arrays of 17 entries and one of 256, sized when a ProcessCollection is created.
        /// </summary>
        internal int[] variableToken = new int[17];
        internal short[] rootSession = new short[17];
        internal short[] userDataLength = new short[17];
        internal int[] propStoreMap = new int[256];
    }
}
