/*
 * Maps structure element identifiers to elements, keeping a managed dictionary for lookups and a
 * name tree builder for the COS form, which CosObject exposes. The indexer setter writes to both,
 * and assigning null removes the identifier from both.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.LogicalStructure
{
    public class PdfIdMap
    {
        Dictionary<string, PdfStructureElement> dict;

        NameTreeBuilder nameTree;

        public PdfIdMap()
        {
            this.nameTree = new NameTreeBuilder();
            dict = new Dictionary<string, PdfStructureElement>();
        }

        internal PdfIdMap(PdfCosDictionary dic)
        {
            this.nameTree = new NameTreeBuilder(dic);
            dict = new Dictionary<string, PdfStructureElement>();
        }

        /// <summary>
        /// Gets Cos object.
        /// </summary>
        internal PdfCosObject CosObject
        {
            get
            {
                return nameTree.CosObject;
            }
        }

        public PdfStructureElement this[string identifier]
        {
            get
            {
                if (identifier == null)
                {
                    throw new ArgumentNullException("identifier cannot be null.");
                }

                PdfStructureElement el = null;

                // Only the managed dictionary is consulted, so an identifier present in a loaded
                // name tree returns null until it has been assigned through this indexer.
                if (dict.ContainsKey(identifier))
                {
                    el = dict[identifier];
                }

                return el;
            }

            set
            {
                if (identifier == null)
                {
                    throw new ArgumentNullException("identifier cannot be null.");
                }

                if (value != null)
                {
                    dict[identifier] = value;
                    // The name tree gets the element's COS dictionary, not the managed object.
                    nameTree.SetEntry(identifier, value.CosDictionary);
                }
                else
                {
                    dict.Remove(identifier);
                    nameTree.RemoveEntry(identifier);
                }
            }
        }
    }
}
