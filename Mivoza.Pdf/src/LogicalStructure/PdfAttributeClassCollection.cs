/*
 * Keeps a list of attribute class names in step with a COS object that is either a single name or
 * an array of names. Reads go through the base Collection list, and each insert, set, remove or
 * clear made through the collection API is mirrored into the COS object at the same index. A
 * collection built from one name keeps that form until an insert turns it into an array. Removing
 * from that form or clearing it leaves an empty array. CosObject hands out whichever form is
 * current.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.LogicalStructure
{
    public class PdfAttributeClassCollection : Collection<string>
    {
        /// <summary>
        /// Backing array; null only while the collection is in its single-name form.
        /// </summary>
        PdfCosArray cosArray;

        /// <summary>
        /// Set only in the single-name form; cleared once the collection switches to an array.
        /// </summary>
        PdfCosName cosName;

        public PdfAttributeClassCollection()
        {
            // initializes empty array.
            cosArray = new PdfCosArray();
        }

        internal PdfAttributeClassCollection(PdfCosArray array)
        {
            this.cosArray = array;

            int count = array.Length;

            // Calls base.InsertItem so the override neither validates nor writes back into the
            // array being read. Non-name entries become null so list indexes keep matching array
            // indexes.
            for (int i = 0; i < count; i++)
            {
                PdfCosName item = array[i] as PdfCosName;

                if (item != null)
                {
                    base.InsertItem(i, item.Value);
                }
                else
                {
                    base.InsertItem(i, null);
                }
            }
        }

        internal PdfAttributeClassCollection(PdfCosName item)
        {
            this.cosName = item;

            // add item
            base.InsertItem(0, item.Value);
        }

        /// <summary>
        /// Gets Cos object.
        /// </summary>
        internal PdfCosObject CosObject
        {
            get
            {
                if (cosArray == null)
                {
                    return cosName;
                }
                else
                {
                    return cosArray;
                }
            }
        }

        /// <summary>
        /// Inserts an item into the Collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which newItem should be inserted.</param>
        /// <param name="newItem">The string to insert.</param>
        protected override void InsertItem(int index, string newItem)
        {
            if (string.IsNullOrEmpty(newItem))
            {
                throw new ArgumentNullException("Attribute class name cannot be null or empty.");
            }
            else
            {
                // Turns the single-name form into an array that holds that name first, so the new
                // item's index lines up with the existing element at position 0.
                if (this.cosArray == null)
                {
                    if (this.cosName != null)
                    {
                        this.cosArray = new PdfCosArray();
                        this.cosArray.Add(cosName);
                        this.cosName = null;
                    }
                }

                // remove spaces
                newItem = newItem.Trim();

                // The list keeps the trimmed text as given, while the array gets a slash-prefixed,
                // escaped name; e.g. " Note " is stored as "Note" in the list and written to the
                // array as the escaped "/Note".
                base.InsertItem(index, newItem);

                if (!newItem.StartsWith("/"))
                {
                    newItem = "/" + newItem;
                }

                newItem = PdfSyntaxHelper.EscapeName(newItem, true);

                cosArray.Insert(index, new PdfCosName(newItem));
            }
        }

        protected override void SetItem(int index, string newItem)
        {
            if (string.IsNullOrEmpty(newItem))
            {
                throw new ArgumentNullException("Attribute class name cannot be null or empty.");
            }
            else
            {
                // remove spaces
                newItem = newItem.Trim();

                base.SetItem(index, newItem);
                
                if (!newItem.StartsWith("/"))
                {
                    newItem = "/" + newItem;
                }

                newItem = PdfSyntaxHelper.EscapeName(newItem, true);

                // A collection built from a single name has no array until an insert has happened,
                // so its single name is replaced instead.
                if (cosArray == null)
                {
                    cosName = new PdfCosName(newItem);
                }
                else
                {
                    cosArray[index] = new PdfCosName(newItem);
                }
            }
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            // The single-name form holds exactly one item, so removing it empties the list, and
            // the name is replaced by an empty array rather than left in CosObject.
            if (cosArray == null)
            {
                cosName = null;
                cosArray = new PdfCosArray();
            }
            else
            {
                cosArray.RemoveAt(index);
            }
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            // Same switch as RemoveItem: the single name is dropped for an empty array.
            if (cosArray == null)
            {
                cosName = null;
                cosArray = new PdfCosArray();
            }
            else
            {
                cosArray.Clear();
            }
        }
    }
}
