/*
 * Loads a document's named destinations into a list and keeps a flat array of name/value pairs
 * aligned with it, with the name at index*2 and the value at index*2+1. The constructor reads
 * either a Dests dictionary or a Names/Dests name tree, flattening the tree by recursion with a
 * cycle guard. It fills the list through the base insert so the array is not extended twice.
 * Afterwards inserts, replacements, removals and clears are mirrored into the array that
 * BatchBuildMenu returns. DisposeSymbol sorts by name through the indexer, which keeps both in
 * step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// Represents a collections of PdfNamedDestination objects.
    /// </summary>
    public class PdfNamedDestinationCollection : Collection<PdfNamedDestination>
    {
        #region Variable

        /// <summary>
        /// Created only when the constructor's copy flag is set; its presence switches the string
        /// indexer to the map-based lookup.
        /// </summary>
        private Dictionary<string, PdfNamedDestination> destinationsByName;
        private Core.Cos.PdfCosArray destinationsArray;

        #endregion

        #region Constructors

        internal PdfNamedDestinationCollection(Mivoza.Pdf.Core.Cos.PdfCosDictionary source, bool copy)
            : base()
        {
            // A Dests dictionary takes precedence; the Names tree is read only when Dests is
            // absent or is not a dictionary.
            Mivoza.Pdf.Core.Cos.PdfCosDictionary destsDictionary = source[PdfNames.Dests] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
            if (destsDictionary != null)
            {
                destinationsArray = new Core.Cos.PdfCosArray();
                foreach (KeyValuePair<Core.Cos.PdfCosName, Core.Cos.PdfCosObject> pair in destsDictionary.Items)
                {
                    // Dictionary keys are names, so each is turned into a string to match the pair
                    // layout that the name tree yields.
                    destinationsArray.Add(new Core.Cos.PdfCosString(pair.Key.Value));
                    destinationsArray.Add(pair.Value);
                }
            }
            else
            {
                Mivoza.Pdf.Core.Cos.PdfCosDictionary destinations = source[PdfNames.Names] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
                if (destinations != null)
                {
                    destsDictionary = destinations[PdfNames.Dests] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
                    if (destsDictionary != null)
                    {
                        destinationsArray = ConnectRegistry(destsDictionary);
                    }
                }
            }

            // When neither source is present, the array is left empty, so the overrides below have
            // an array to mirror into.
            if (destinationsArray == null)
            {
                destinationsArray = new Core.Cos.PdfCosArray();
            }

            int insertIndex = 0;
            for (int i = 0; i < destinationsArray.Length; i += 2)
            {
                // Dictionary values are used as they are, bare arrays are wrapped in a new
                // dictionary under D, and any other value is skipped without adding an item.
                Core.Cos.PdfCosDictionary destinationDictionary = destinationsArray[i + 1] as Core.Cos.PdfCosDictionary;
                if (destinationDictionary == null)
                {
                    Core.Cos.PdfCosArray destinationArray = destinationsArray[i + 1] as Core.Cos.PdfCosArray;
                    if (destinationArray != null)
                    {
                        destinationDictionary = new Core.Cos.PdfCosDictionary();
                        destinationDictionary[PdfNames.D] = destinationArray;
                    }
                }

                if (destinationDictionary != null)
                {
                    PdfNamedDestination dest = new PdfNamedDestination(destinationDictionary);
                    dest.NameObject = destinationsArray[i] as Mivoza.Pdf.Core.Cos.PdfCosString;
                    // base.InsertItem bypasses the override, which would insert this pair into
                    // destinationsArray a second time although it is already there.
                    base.InsertItem(insertIndex, dest);
                    insertIndex++;
                }
            }

            // With two entries both named a, the map keeps the later one, so copy mode finds the
            // second while the linear search finds the first.
            if (copy)
            {
                destinationsByName = new Dictionary<string, PdfNamedDestination>();
                for (int i = 0; i < Count; i++)
                {
                    destinationsByName[this[i].Name] = this[i];
                }
            }
        }

        #endregion

        #region Funtions

        internal Core.Cos.PdfCosArray BatchBuildMenu
        {
            get { return destinationsArray; }
        }

        /// <summary>
        /// Returns a new flat array of name/value pairs gathered from the whole tree below the
        /// root.
        /// </summary>
        private Core.Cos.PdfCosArray CollectDestinations(Core.Cos.PdfCosDictionary destinationTreeRoot)
        {
            Core.Cos.PdfCosArray result = new Mivoza.Pdf.Core.Cos.PdfCosArray();
            CollectTreeNode(result, destinationTreeRoot);
            return result;
        }

        private Core.Cos.PdfCosArray ConnectRegistry(Core.Cos.PdfCosDictionary destinationTreeRoot)
        {
            return CollectDestinations(destinationTreeRoot);
        }

        private void CollectTreeNode(Core.Cos.PdfCosArray result, Core.Cos.PdfCosDictionary parent)
        {
            CollectTreeNode(result, parent, new List<Core.Cos.PdfCosDictionary>());
        }

        /// <summary>
        /// Walks one name-tree node. The ancestors list holds the nodes on the current path, so a
        /// node pointing back to one of them is skipped. A node reached through two separate
        /// branches is still read twice.
        /// </summary>
        private void CollectTreeNode(Core.Cos.PdfCosArray result, Core.Cos.PdfCosDictionary parent, List<Core.Cos.PdfCosDictionary> ancestors)
        {
            for (int a = 0; a < ancestors.Count; a++)
            {
                if (object.ReferenceEquals(ancestors[a], parent))
                {
                    return;
                }
            }

            ancestors.Add(parent);

            Mivoza.Pdf.Core.Cos.PdfCosArray names = parent[PdfNames.Names] as Mivoza.Pdf.Core.Cos.PdfCosArray;
            if (names != null)
            {
                // Names holds alternating keys and values, and integer division drops a trailing
                // key: a length of 5 gives 2 pairs. A pair is skipped when its key is not a string
                // or its value is neither a dictionary nor an array.
                int dataElementCount = names.Length / 2;
                for (int i = 0; i < dataElementCount; i++)
                {
                    Mivoza.Pdf.Core.Cos.PdfCosString name = names[2 * i] as Mivoza.Pdf.Core.Cos.PdfCosString;
                    Mivoza.Pdf.Core.Cos.PdfCosObject dest = names[2 * i + 1] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
                    if (dest == null)
                    {
                        dest = names[2 * i + 1] as Mivoza.Pdf.Core.Cos.PdfCosArray;
                    }

                    if (name != null && dest != null)
                    {
                        result.Add(name);
                        result.Add(dest);
                    }
                }
            }

            Mivoza.Pdf.Core.Cos.PdfCosArray kids = parent[PdfNames.Kids] as Mivoza.Pdf.Core.Cos.PdfCosArray;
            if (kids != null)
            {
                for (int i = 0; i < kids.Length; i++)
                {
                    Mivoza.Pdf.Core.Cos.PdfCosDictionary kid = kids[i] as Mivoza.Pdf.Core.Cos.PdfCosDictionary;
                    CollectTreeNode(result, kid, ancestors);
                }
            }

            // Popping this node once its kids are done keeps the list equal to the current path.
            ancestors.RemoveAt(ancestors.Count - 1);
        }

        protected override void InsertItem(int index, PdfNamedDestination newItem)
        {
            // An item already in the list, compared by object equality, is ignored, so the same
            // instance cannot appear twice.
            if (IndexOf(newItem) == -1)
            {
                base.InsertItem(index, newItem);
                // An empty name gets a generated string in the array only: the ticks followed by
                // the new Count, so with Count 3 the text ends in 3. The item's own NameObject is
                // left unchanged.
                if (string.IsNullOrEmpty(newItem.Name))
                {
                    destinationsArray.Insert(index * 2, new Core.Cos.PdfCosString(DateTime.Now.Ticks.ToString() + this.Count.ToString()));
                }
                else
                {
                    destinationsArray.Insert(index * 2, newItem.NameObject);
                }

                // The value slot follows the name slot, so inserting at index 1 fills array
                // positions 2 and 3 and shifts later pairs by two.
                destinationsArray.Insert(index * 2 + 1, newItem.SaveToolbar);
            }
        }

        protected override void SetItem(int index, PdfNamedDestination newItem)
        {
            base.SetItem(index, newItem);
            // The name index is rebuilt on each lookup by name, so it is not updated here.
            destinationsArray[index * 2] = newItem.NameObject;
            destinationsArray[index * 2 + 1] = newItem.SaveToolbar;
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            // The value slot is removed first so that index*2 still points at the name. Doing it
            // in the other order would delete the next pair's name instead.
            destinationsArray.RemoveAt(index * 2 + 1);
            destinationsArray.RemoveAt(index * 2);
        }

        protected override void ClearItems()
        {
            destinationsArray.Clear();
            base.ClearItems();
        }

        /// <summary>
        /// Bubble-sorts the items by ordinal name, repeating passes until one makes no swap; names
        /// b then a swap once, and the second pass ends the loop. Ordinal order puts B before a.
        /// Each swap goes through the indexer, so SetItem moves the pairs in destinationsArray as
        /// well.
        /// </summary>
        internal void DisposeSymbol()
        {
            bool sorted = false;
            while (!sorted)
            {
                sorted = true;
                for (int i = 0; i < this.Count - 1; i++)
                {
                    if (string.CompareOrdinal(this[i].Name, this[i + 1].Name) > 0)
                    {
                        PdfNamedDestination temp = this[i];
                        this[i] = this[i + 1];
                        this[i + 1] = temp;
                        sorted = false;
                    }
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the destination with the specified name.
        /// </summary>
        /// <param name="name">Name of destination.</param>
        /// <returns>Destination or null if not found.</returns>
        public PdfNamedDestination this[string name]
        {
            get
            {
                PdfNamedDestination result = null;
                if (destinationsByName != null)
                {
                    // The map is rebuilt from the list on every lookup, so it reflects renames and
                    // SetItem calls; items with a null name are left out.
                    destinationsByName.Clear();
                    for (int i = 0; i < Count; i++)
                    {
                        if (this[i].Name != null)
                        {
                            destinationsByName[this[i].Name] = this[i];
                        }
                    }

                    if (destinationsByName.ContainsKey(name))
                    {
                        result = destinationsByName[name];
                    }
                }
                else
                {
                    // Without the map, the first item whose name equals the argument by ordinal
                    // string equality wins, and null is returned when none matches.
                    for (int i = 0; i < Count; i++)
                    {
                        if (this[i].Name == name)
                        {
                            result = this[i];
                            break;
                        }
                    }
                }

                return result;
            }
        }

        #endregion
    }
}
