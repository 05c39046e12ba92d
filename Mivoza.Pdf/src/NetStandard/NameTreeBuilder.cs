using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Keeps a PDF name tree (a /Names array of key/value pairs, sorted by key) in one flat node.
    /// A loaded tree with /Kids is read into the flat node on the first change.
    /// </summary>
    internal class NameTreeBuilder
    {
        private PdfCosDictionary root;
        private SortedDictionary<string, PdfCosObject> entries;

        internal NameTreeBuilder()
        {
            root = new PdfCosDictionary();
        }

        internal NameTreeBuilder(PdfCosDictionary root)
        {
            this.root = root ?? new PdfCosDictionary();
        }

        /// <summary>
        /// Gets the root node of the tree.
        /// </summary>
        internal PdfCosObject CosObject
        {
            get { return root; }
        }

        /// <summary>
        /// Adds or replaces the value stored under the key.
        /// </summary>
        internal void SetEntry(string key, PdfCosObject value)
        {
            LoadEntries();
            entries[key] = value;
            WriteEntries();
        }

        /// <summary>
        /// Removes the key; a key not in the tree is ignored.
        /// </summary>
        internal void RemoveEntry(string key)
        {
            LoadEntries();
            if (entries.Remove(key))
            {
                WriteEntries();
            }
        }

        private void LoadEntries()
        {
            if (entries != null)
            {
                return;
            }
            entries = new SortedDictionary<string, PdfCosObject>(StringComparer.Ordinal);
            CollectEntries(root, 0);
        }

        private void CollectEntries(PdfCosDictionary node, int depth)
        {
            // A damaged tree that points back at itself stops after a fixed depth.
            if (node == null || depth > 32)
            {
                return;
            }
            PdfCosArray names = node[PdfNames.Names] as PdfCosArray;
            if (names != null)
            {
                for (int i = 0; i + 1 < names.Length; i += 2)
                {
                    PdfCosString key = names[i] as PdfCosString;
                    if (key != null)
                    {
                        entries[key.Value] = names[i + 1];
                    }
                }
            }
            PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;
            if (kids != null)
            {
                for (int i = 0; i < kids.Length; i++)
                {
                    CollectEntries(kids[i] as PdfCosDictionary, depth + 1);
                }
            }
        }

        private void WriteEntries()
        {
            PdfCosArray names = new PdfCosArray();
            foreach (KeyValuePair<string, PdfCosObject> entry in entries)
            {
                names.Add(new PdfCosString(entry.Key));
                names.Add(entry.Value);
            }
            root[PdfNames.Kids] = null;
            root[PdfNames.Limits] = null;
            root[PdfNames.Names] = names;
        }
    }
}
