/*
 * Maps tree depths, counted from a root depth, to object IDs, so an element at depth d can look up
 * the ID stored for depth d - 1.
 */
namespace cyravik.Services.BatchImportAPI
{
    public class clsLevelManager
    {
        int iRootDepth = 0;
        System.Collections.Hashtable htLevels = null;

        public clsLevelManager(int rootDepth)
        {
            this.iRootDepth = rootDepth;
            this.htLevels = new System.Collections.Hashtable();
        }

        internal bool IsRootElement(int Depth)
        {
            return Depth == this.iRootDepth;
        }

        internal int GetLevelParentID(int Depth)
        {
            int iArrayIndex = Depth - iRootDepth;

            // With root depth 2, SetLevelObjectID(3, 50) stores 50 under key 1, and
            // GetLevelParentID(4) reads key 1; an unset key unboxes null and throws.
            return (int)htLevels[--iArrayIndex];
        }

        internal void SetLevelObjectID(int Depth, int ObjectID)
        {
            int iArrayIndex = Depth - iRootDepth;

            htLevels[iArrayIndex] = ObjectID;
        }
    }
}
