/*
 * Maintains a PDF name tree built from COS dictionaries. The root either holds a flat Names array
 * of alternating key strings and values, or a Kids array of nodes whose Limits give their smallest
 * and largest key. Add, Remove and Find use the flat array when the root has one, and otherwise
 * walk the Kids by Limits down to a leaf. For rebuilding, Flatten or Append gathers pairs into the
 * root's Names, Sort orders them by ordinal key, and BuildTree packs them into leaves and parent
 * levels until one node becomes the root.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
    internal class PdfNameTree
    {
        /// <summary>
        /// Holds either form described above and is replaced wholesale by BuildTree.
        /// </summary>
        private PdfCosDictionary root;

        internal PdfNameTree()
        {
            // Builds one empty leaf with Limits of two empty strings, under a root that has only
            // Kids, so the first Add takes the tree path. No key sorts ordinally before the empty
            // string, so the leaf's min limit stays empty and only its max grows.
            PdfCosDictionary dict = new PdfCosDictionaryContainer();
            dict[PdfNames.Names] = new PdfCosArray();
            dict[PdfNames.Limits] = new PdfCosArray();
            (dict[PdfNames.Limits] as PdfCosArray).Add(new PdfCosString(""));
            (dict[PdfNames.Limits] as PdfCosArray).Add(new PdfCosString(""));

            PdfCosArray kids = new PdfCosArray();
            kids.Add(dict);

            root = new PdfCosDictionaryContainer();
            root[PdfNames.Kids] = kids;
        }

        internal PdfNameTree(PdfCosDictionary root)
        {
            this.root = root;
        }

        internal PdfCosDictionary Root
        {
            get
            {
                return root;
            }
        }

        /// <summary>
        /// Keys are not checked for duplicates, so a second Add with an existing key inserts
        /// another pair. In the tree form the root is not on the path, so its Limits are never read
        /// or set. Each node below it on the path is widened to cover the key before insertion.
        /// </summary>
        internal void Add(string key, PdfCosObject value)
        {
            if (root[PdfNames.Names] != null)
            {
                InsertName(root[PdfNames.Names] as PdfCosArray, key, value);
                return;
            }
            PdfCosArray kids = root[PdfNames.Kids] as PdfCosArray;
            List<PdfCosDictionary> crit = FindInsertionPath(kids, key);
            UpdateLimits(crit, key);
            // The last path entry is the leaf, a node without Kids, so the path must hold at least
            // one node.
            PdfCosDictionary node = crit[crit.Count - 1];

            PdfCosArray names = node[PdfNames.Names] as PdfCosArray;
            // A leaf reached by insertion may lack a Names array, so one is created.
            if (names == null)
            {
                names = new PdfCosArray();
                node[PdfNames.Names] = names;
            }
            InsertName(names, key, value);
        }

        internal void Remove(string key)
        {
            if (root[PdfNames.Names] != null)
            {
                RemoveName(root[PdfNames.Names] as PdfCosArray, key);
                return;
            }
            PdfCosArray kids = root[PdfNames.Kids] as PdfCosArray;
            // On a miss the path ends with null, which is why node is tested before use.
            List<PdfCosDictionary> arr = FindLookupPath(kids, key);

            PdfCosDictionary node = arr[arr.Count - 1];
            if (node != null)
            {
                PdfCosArray names = node[PdfNames.Names] as PdfCosArray;
                RemoveName(names, key);
            }
        }

        internal PdfCosObject Find(string key)
        {
            PdfCosObject retval = null;
            if (root[PdfNames.Names] != null)
            {
                retval = FindName(root[PdfNames.Names] as PdfCosArray, key);
            }
            else
            {
                PdfCosArray kids = root[PdfNames.Kids] as PdfCosArray;
                // Same lookup as in Remove; retval stays null when no node's Limits contain the
                // key or the leaf holds no matching pair.
                List<PdfCosDictionary> arr = FindLookupPath(kids, key);

                PdfCosDictionary node = arr[arr.Count - 1];
                if (node != null)
                {
                    PdfCosArray names = node[PdfNames.Names] as PdfCosArray;
                    retval = FindName(names, key);
                }
            }

            return retval;
        }

        /// <summary>
        /// Appends the other tree's flat names after this one's without sorting, so Sort is
        /// needed before ordered use. When this root has no flat names, it takes the other's array
        /// by reference.
        /// </summary>
        internal void Append(PdfNameTree other)
        {
            PdfCosArray save = root[PdfNames.Names] as PdfCosArray;
            PdfCosArray toIns = other.Root[PdfNames.Names] as PdfCosArray;
            // When the other tree has no flat Names, this tree is left unchanged.
            if (toIns != null)
            {
                if (save == null)
                {
                    root[PdfNames.Names] = toIns;
                    return;
                }
                save.AddRange(toIns);
            }
        }

        /// <summary>
        /// Scans the pairs for the first key that is ordinally greater than key and inserts before
        /// it, so a sorted array stays sorted. Equal keys are passed over, so a new pair lands
        /// after them. Example: with [a, x, c, y] and key b the scan stops at pos 2, giving [a, x,
        /// b, v, c, y]; a key above all others lands at the end.
        /// </summary>
        private void InsertName(PdfCosArray names, string key, PdfCosObject value)
        {
            int pos = 0;
            for (pos = 0; pos < names.Length; pos += 2)
            {
                if (string.CompareOrdinal((names[pos] as PdfCosString).Value, key) > 0)
                    break;
            }
            names.Insert(pos, new PdfCosString(key));
            names.Insert(pos + 1, value);
        }

        private void RemoveName(PdfCosArray names, string key)
        {
            int pos = 0;
            for (pos = 0; pos < names.Length; pos += 2)
            {
                if (string.CompareOrdinal((names[pos] as PdfCosString).Value, key) == 0)
                {
                    // The value at pos + 1 goes first so that pos still points at the key. Only
                    // the first matching pair is removed, and a missing key leaves the array
                    // unchanged.
                    names.RemoveAt(pos + 1);
                    names.RemoveAt(pos);
                    return;
                }
            }
        }

        private PdfCosObject FindName(PdfCosArray names, string key)
        {
            PdfCosObject retval = null;
            for (int i = 0; i < names.Length; i += 2)
            {
                if (string.CompareOrdinal((names[i] as PdfCosString).Value, key) == 0)
                {
                    retval = names[i + 1];
                    break;
                }
            }

            return retval;
        }

        private List<PdfCosDictionary> FindInsertionPath(PdfCosArray nodes, string key)
        {
            List<PdfCosDictionary> crit = new List<PdfCosDictionary>();
            FindInsertionPath(nodes, key, crit);
            return crit;
        }

        /// <summary>
        /// At each level, picks the first node whose max limit is at or above key, or the last node
        /// when key is above all of them. It appends that node to path and recurses into its Kids
        /// until it reaches a node without Kids. Example: under children limited [a, f] and [g, m],
        /// key b goes to the first and key z goes to the second as the last.
        /// </summary>
        private void FindInsertionPath(PdfCosArray nodes, string key, List<PdfCosDictionary> path)
        {
            PdfCosDictionary node = null;
            for (int i = 0; i < nodes.Length; i++)
            {
                node = null;
                PdfCosDictionary dict = nodes[i] as PdfCosDictionary;
                PdfCosArray limits = dict[PdfNames.Limits] as PdfCosArray;
                string minS = (limits[0] as PdfCosString).Value;
                string maxS = (limits[1] as PdfCosString).Value;
                if (string.CompareOrdinal(key, maxS) <= 0)
                {
                    node = dict;
                }
                else if (i == nodes.Length - 1)
                {
                    node = dict;
                }

                if (node != null)
                {
                    path.Add(node);
                    PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;
                    if (kids == null)
                        break;
                    FindInsertionPath(kids, key, path);
                    // Returning here ends the outer loop once a child has been descended into.
                    return;
                }
            }
        }

        /// <summary>
        /// Widens the Limits of each node on the path so that min and max cover key. It replaces a
        /// limit string, and marks the array modified, only when that limit changes.
        /// </summary>
        private void UpdateLimits(List<PdfCosDictionary> path, string key)
        {
            for (int i = 0; i < path.Count; i++)
            {
                PdfCosArray limits = path[i][PdfNames.Limits] as PdfCosArray;
                string minS = (limits[0] as PdfCosString).Value;
                string maxS = (limits[1] as PdfCosString).Value;
                if (string.CompareOrdinal(key, minS) < 0)
                {
                    limits[0] = new PdfCosString(key);
                    limits.IsModified = true;
                }
                if (string.CompareOrdinal(key, maxS) > 0)
                {
                    limits[1] = new PdfCosString(key);
                    limits.IsModified = true;
                }
            }
        }

        private List<PdfCosDictionary> FindLookupPath(PdfCosArray nodes, string key)
        {
            List<PdfCosDictionary> crit = new List<PdfCosDictionary>();
            FindLookupPath(nodes, key, crit);
            return crit;
        }

        /// <summary>
        /// Descends only into a node whose Limits contain key inclusively. If no node at a level
        /// does, null is appended, so a miss at any depth leaves null as the last entry. A key
        /// falling between two nodes' ranges counts as a miss.
        /// </summary>
        private void FindLookupPath(PdfCosArray nodes, string key, List<PdfCosDictionary> path)
        {
            bool found = false;
            for (int i = 0; i < nodes.Length; i++)
            {
                PdfCosDictionary dict = nodes[i] as PdfCosDictionary;
                PdfCosArray limits = dict[PdfNames.Limits] as PdfCosArray;
                string minS = (limits[0] as PdfCosString).Value;
                string maxS = (limits[1] as PdfCosString).Value;

                if (string.CompareOrdinal(key, minS) >= 0)
                {
                    if (string.CompareOrdinal(key, maxS) <= 0)
                    {
                        path.Add(dict);
                        PdfCosArray kids = dict[PdfNames.Kids] as PdfCosArray;
                        if (kids != null)
                        {
                            FindLookupPath(kids, key, path);
                        }
                        found = true;
                        break;
                    }
                }
            }

            if (!found)
            {
                path.Add(null);
            }
        }

        /// <summary>
        /// Replaces the root's Names with every pair in the tree, in depth-first order with each
        /// node's own Names before its Kids, including any pairs already on the root. The result is
        /// not sorted and the root's Kids stay in place, but Add, Remove and Find then use the flat
        /// form.
        /// </summary>
        internal void Flatten()
        {
            PdfCosArray names = new PdfCosArray();
            CollectNames(names, root);
            root[PdfNames.Names] = names;
        }

        private void CollectNames(PdfCosArray target, PdfCosDictionary node)
        {
            PdfCosArray names = node[PdfNames.Names] as PdfCosArray;
            if (names != null)
            {
                int count = names.Length / 2;
                for (int i = 0; i < count; i++)
                {
                    PdfCosString strKey = names[2 * i] as PdfCosString;
                    PdfCosDictionary dict = names[2 * i + 1] as PdfCosDictionary;
                    // Only pairs with a string key and a dictionary value are kept; any others are
                    // dropped.
                    if (strKey != null && dict != null)
                    {
                        target.Add(strKey);
                        target.Add(dict);
                    }
                }
            }

            PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;
            if (kids != null)
            {
                for (int i = 0; i < kids.Length; i++)
                {
                    PdfCosDictionary dict = kids[i] as PdfCosDictionary;
                    CollectNames(target, dict);
                }
            }
        }

        internal bool HasNames()
        {
            // Needs the flat form, because it reads the root's Names array directly.
            return ((root[PdfNames.Names] as PdfCosArray).Length > 0);
        }

        /// <summary>
        /// Bubble sort over pairs: each pass swaps adjacent keys that are out of ordinal order
        /// along with their values, and passes repeat until one makes no swap. Example: [c, 1, a,
        /// 2, b, 3] becomes [a, 2, b, 3, c, 1] in one pass, and a second pass finds nothing to
        /// swap. Equal keys keep their order.
        /// </summary>
        internal void Sort()
        {
            PdfCosArray names = root[PdfNames.Names] as PdfCosArray;
            bool stop = false;
            while (!stop)
            {
                stop = true;
                for (int i = 2; i < names.Length; i += 2)
                {
                    string v1 = (names[i - 2] as PdfCosString).Value;
                    string v2 = (names[i] as PdfCosString).Value;
                    if (string.CompareOrdinal(v1, v2) > 0)
                    {
                        PdfCosObject swap = names[i - 2];
                        names[i - 2] = names[i];
                        names[i] = swap;

                        swap = names[i - 1];
                        names[i - 1] = names[i + 1];
                        names[i + 1] = swap;
                        stop = false;
                    }
                }
            }
        }

        /// <summary>
        /// Expects a flat, sorted Names array on the root; maxNodeSize is used as a modulus, so it
        /// must be above zero. Example: 5 pairs with maxNodeSize 2 give leaves of 2, 2 and 1 pairs.
        /// Those form two Kids nodes holding 2 leaves and 1 leaf, which then go under one node that
        /// becomes the root.
        /// </summary>
        internal void BuildTree(int maxNodeSize)
        {
            PdfCosArray names = root[PdfNames.Names] as PdfCosArray;
            int count = names.Length / 2;
            List<PdfCosDictionaryContainer> childNodes = new List<PdfCosDictionaryContainer>();
            List<PdfCosDictionaryContainer> tempnode = new List<PdfCosDictionaryContainer>();
            PdfCosArray kids = new PdfCosArray();
            PdfCosDictionaryContainer node = new PdfCosDictionaryContainer(PdfNames.Names, kids);
            for (int i = 0; i < count; i++)
            {
                if (i != 0)
                {
                    if (i % maxNodeSize == 0)
                    {
                        // A full leaf takes its Limits from its first and last key, reusing those
                        // key objects.
                        node[PdfNames.Limits] = new PdfCosArray(kids[0], kids[kids.Length - 2]);
                        childNodes.Add(node);
                        node = null;
                        if (i < count)
                        {
                            kids = new PdfCosArray();
                            node = new PdfCosDictionaryContainer(PdfNames.Names, kids);
                        }
                    }
                }
                kids.Add(names[2 * i]);
                kids.Add(names[2 * i + 1]);
            }
            if (node != null)
            {
                // A lone leaf gets no Limits, since it becomes the root.
                if (childNodes.Count > 0)
                    node[PdfNames.Limits] = new PdfCosArray(kids[0], kids[kids.Length - 2]);
                childNodes.Add(node);
            }

            // Each pass groups the current level into parents of up to maxNodeSize children. A
            // parent's Limits come from its first child's min and its last child's max, and passes
            // continue until one node is left.
            while (childNodes.Count > 1)
            {
                kids = new PdfCosArray();
                node = new PdfCosDictionaryContainer(PdfNames.Kids, kids);
                for (int i = 0; i < childNodes.Count; i++)
                {
                    if (i != 0)
                    {
                        if (i % maxNodeSize == 0)
                        {
                            PdfCosString min = ((kids[0] as PdfCosDictionary)[PdfNames.Limits] as PdfCosArray)[0] as PdfCosString;
                            PdfCosString max = ((kids[kids.Length - 1] as PdfCosDictionary)[PdfNames.Limits] as PdfCosArray)[1] as PdfCosString;
                            node[PdfNames.Limits] = new PdfCosArray(min, max);
                            tempnode.Add(node);
                            node = null;
                            if (i < childNodes.Count)
                            {
                                kids = new PdfCosArray();
                                node = new PdfCosDictionaryContainer(PdfNames.Kids, kids);
                            }
                        }
                    }
                    kids.Add(childNodes[i]);
                }
                if (node != null)
                {
                    PdfCosString min = ((kids[0] as PdfCosDictionary)[PdfNames.Limits] as PdfCosArray)[0] as PdfCosString;
                    PdfCosString max = ((kids[kids.Length - 1] as PdfCosDictionary)[PdfNames.Limits] as PdfCosArray)[1] as PdfCosString;
                    node[PdfNames.Limits] = new PdfCosArray(min, max);
                    tempnode.Add(node);
                }
                childNodes = tempnode;
                tempnode = new List<PdfCosDictionaryContainer>();
            }
            // The built node replaces the root. Later Add, Remove and Find use the tree form,
            // unless that node is a lone leaf holding Names.
            root = (childNodes[0] as PdfCosDictionary);
        }
    }
}
