/*
 * Wraps a number-tree dictionary whose root either holds /Nums directly or holds /Kids whose nodes
 * carry /Limits. Each /Nums array is a flat list of key/value pairs kept in ascending key order.
 * Add descends by upper limit to a leaf, widening the /Limits of every node it passes. Get and
 * Remove descend to the node whose limits contain the key; a null at the end of that path means
 * the key is not covered.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal class PdfNumberTree
    {
        #region Construction
        private PdfCosDictionary treeDictionary;

        /// <summary>
        /// Builds a root with one kid: a leaf with an empty /Nums array and /Limits [0 0]. The
        /// lower limit starts at 0, so adding only positive keys keeps it at 0.
        /// </summary>
        internal PdfNumberTree()
        {
            PdfCosDictionaryContainer leaf = new PdfCosDictionaryContainer();
            leaf[PdfNames.Nums] = new PdfCosArray();

            PdfCosArray limits = new PdfCosArray();
            limits.Add(new PdfCosNumber(0));
            limits.Add(new PdfCosNumber(0));
            leaf[PdfNames.Limits] = (limits as PdfCosObject);

            PdfCosArray kids = new PdfCosArray();
            kids.Add(leaf);

            treeDictionary = new PdfCosDictionaryContainer();
            treeDictionary[PdfNames.Kids] = (kids as PdfCosObject);
        }

        /// <summary>
        /// The given dictionary is used as the root without checks; later calls expect either /Nums
        /// or /Kids on it.
        /// </summary>
        internal PdfNumberTree(PdfCosDictionary treeDictionary)
        {
            this.treeDictionary=treeDictionary;
        }

        internal PdfCosDictionary Dictionary => treeDictionary;
        #endregion

        #region Add

        /// <summary>
        /// If the root holds /Nums, the pair goes straight into it and no /Limits are updated.
        /// </summary>
        internal void Add(int key, PdfCosObject value)
        {
            if (treeDictionary [PdfNames.Nums] != null)
            {
                InsertEntry((treeDictionary[PdfNames.Nums] as PdfCosArray),key,value);
                return;
            }

            PdfCosArray kids = (treeDictionary[PdfNames.Kids] as PdfCosArray);
            List<PdfCosDictionary> path = FindInsertPath(kids, key);
            // The limits on the path are widened before insertion, so every node on the way covers
            // the new key.
            UpdateLimits(path,key);

            // The last node on the insert path has no /Kids and serves as the leaf. A missing
            // /Nums array on it is created here.
            PdfCosDictionary leaf = path[path.Count-1];
            PdfCosArray nums = (leaf[PdfNames.Nums]as PdfCosArray);
            if(nums==null)
            {
                nums=new PdfCosArray();
                leaf[PdfNames.Nums]=nums;
            }
            InsertEntry(nums,key,value);
        }
        #endregion

        #region Remove
        /// <summary>
        /// For a root with /Kids, the key's pair is removed from the leaf found by limits. The
        /// /Limits on the path are left unchanged.
        /// </summary>
        internal void Remove(int key)
        {
            if(treeDictionary[PdfNames.Nums]!=null)
            {
                RemoveEntry(treeDictionary[PdfNames.Nums] as PdfCosArray, key);
                return;
            }

            PdfCosArray kids = (treeDictionary[PdfNames.Kids] as PdfCosArray);
            List<PdfCosDictionary> path =FindLookupPath(kids,key);
            
            // A null leaf means no node's limits contain the key, so nothing is removed.
            PdfCosDictionary leaf = path[path.Count-1];
            if(leaf!=null)
            {
                PdfCosArray nums = (leaf[PdfNames.Nums]as PdfCosArray);
                RemoveEntry(nums,key);
            }
        }
        #endregion

        /// <summary>
        /// Returns the value paired with the key, or null when the key is absent or not covered by
        /// any node's limits.
        /// </summary>
        internal PdfCosObject Get(int key)
        {
            PdfCosObject value=null;
            if(treeDictionary[PdfNames.Nums]!=null)
            {
                value=FindEntry(treeDictionary[PdfNames.Nums]as PdfCosArray,key);
            }
            else
            {
                PdfCosArray kids = (treeDictionary[PdfNames.Kids] as PdfCosArray);
                List<PdfCosDictionary> path =FindLookupPath(kids,key);

                PdfCosDictionary leaf = path[path.Count-1];
                if(leaf!=null)
                {
                    PdfCosArray nums = (leaf[PdfNames.Nums]as PdfCosArray);
                    value=FindEntry(nums,key);
                }
            }
            return value;
        }

        #region Private Methods

        /// <summary>
        /// The pair goes before the first key that is greater than the new one. For example,
        /// inserting 7 into [3 a 9 b] gives [3 a 7 v 9 b]. A duplicate key is placed after the
        /// existing equal keys, so both pairs are kept.
        /// </summary>
        private void InsertEntry(PdfCosArray nums, int key, PdfCosObject value)
        {
            int index = 0;
            for (index = 0; index < nums.Length; index += 2)
            {
                if ((nums[index]as PdfCosNumber).Value > key)
                {
                    break;
                }
            }
            nums.Insert(index, new PdfCosNumber(key));
            nums.Insert(index + 1, value);
        }

        /// <summary>
        /// Only the first pair with a matching key is removed. The value is removed before its key
        /// so that both indexes stay valid; an absent key changes nothing.
        /// </summary>
        private void RemoveEntry(PdfCosArray nums, int key)
        {
            int index = 0;
            for (index = 0; index < nums.Length; index += 2)
            {
                if ((nums[index]as PdfCosNumber).Value == key)
                {
                    nums.RemoveAt(index + 1);
                    nums.RemoveAt(index);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the value of the first pair with a matching key. With duplicates, that is the
        /// pair inserted earliest.
        /// </summary>
        private PdfCosObject FindEntry(PdfCosArray nums, int key)
        {
            PdfCosObject value = null;
            for (int index = 0; index < nums.Length; index += 2)
            {
                if ((nums[index]as PdfCosNumber).Value == key)
                {
                    value = nums[index + 1];
                    break;
                }
            }
            return value;
        }



        private List<PdfCosDictionary> FindInsertPath(PdfCosArray kids, int key)
        {
            List<PdfCosDictionary> path = new List<PdfCosDictionary>();
            FindInsertPath(kids, key, path);
            return path;
        }

        /// <summary>
        /// At each level, the first kid whose upper limit is at least the key is chosen, or the
        /// last kid if none is. The search then descends until it reaches a node without /Kids.
        /// Example: for kids with limits [1 10] and [11 20], key 15 picks the second kid, and key
        /// 25 also picks the second, as the last one.
        /// </summary>
        private void FindInsertPath(PdfCosArray kids, int key, List<PdfCosDictionary> path)
        {
            PdfCosDictionary selected = null;
            for (int index = 0; index < kids.Length; index++)
            {
                selected = null;
                PdfCosDictionary node = (kids[index] as PdfCosDictionary);
                PdfCosArray limits = (node[PdfNames.Limits] as PdfCosArray);
                int upperLimit = (int)(limits[1] as PdfCosNumber).Value;
                if (key <= upperLimit)
                {
                    selected = node;
                }
                else if (index == kids.Length - 1)
                {
                    selected = node;
                }

                if (selected != null)
                {
                    path.Add(selected);
                    PdfCosArray childKids = (selected[PdfNames.Kids] as PdfCosArray);
                    if (childKids == null)
                    {
                        break;
                    }

                    FindInsertPath(childKids, key, path);
                    break;
                }
            }
        }

        /// <summary>
        /// Each node on the path is stretched to include the key. Example: limits [0 5] and key 8
        /// become [0 8]. The array is marked modified because its number object is changed in
        /// place.
        /// </summary>
        private void UpdateLimits(List<PdfCosDictionary> path, int key)
        {
            for (int index = 0; index < path.Count; index++)
            {
                PdfCosArray limits = (path[index][PdfNames.Limits] as PdfCosArray);
                int lowerLimit = (int)(limits[0] as PdfCosNumber).Value;
                int upperLimit = (int)(limits[1] as PdfCosNumber).Value;
                if (key < lowerLimit)
                {
                    (limits[0] as PdfCosNumber).Value = key;
                    limits.IsModified = true;
                }

                if (key > upperLimit)
                {
                    (limits[1] as PdfCosNumber).Value = key;
                    limits.IsModified = true;
                }
            }
        }

        private List<PdfCosDictionary> FindLookupPath(PdfCosArray kids, int key)
        {
            List<PdfCosDictionary> path = new List<PdfCosDictionary>();
            FindLookupPath(kids,key,path);
            return path;
        }

        /// <summary>
        /// At each level, the first kid whose [lower, upper] range contains the key is chosen, and
        /// the search descends through its /Kids. If no kid matches at a level, null is appended,
        /// so the path's last entry is null. Example: kids [1 10] and [11 20] with key 25 give
        /// [null].
        /// </summary>
        private void FindLookupPath(PdfCosArray kids, int key, List<PdfCosDictionary> path)
        {
            bool found = false;
            for (int index = 0; index < kids.Length; index++)
            {
                PdfCosDictionary node = (kids[index] as PdfCosDictionary);
                PdfCosArray limits = (node[PdfNames.Limits] as PdfCosArray);
                int lowerLimit = (int)(limits[0] as PdfCosNumber).Value;
                int upperLimit = (int)(limits[1] as PdfCosNumber).Value;
                if (key >= lowerLimit && key <= upperLimit)
                {
                    path.Add(node);
                    PdfCosArray childKids = (node[PdfNames.Kids] as PdfCosArray);
                    if (childKids != null)
                    {
                        FindLookupPath(childKids, key, path);
                    }
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                path.Add(null);
            }
        }
        #endregion
    }
}
