/*
 * Wraps a signature field lock dictionary and exposes its /Action and /Fields entries as typed
 * properties. The public constructor starts a new dictionary that locks all fields. The internal
 * constructor wraps a dictionary read from a field's /Lock entry. PdfSignatureField reads the
 * wrapped dictionary back through DisconnectSelection when the action is assigned to it. Every
 * property reads from and writes to that one dictionary, so nothing is cached here.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents signature field lock action.
    /// </summary>
    public class PdfSignatureLockFieldAction
    {
        private PdfCosDictionary lockDictionary;

        /// <summary>
        /// Initializes a new instance of the PdfSignatureLockFieldAction class.
        /// </summary>
        public PdfSignatureLockFieldAction() : this(new PdfCosDictionaryContainer())
        {
            // /Type /SigFieldLock and /Action /All are the defaults for a newly created lock.
            lockDictionary[PdfNames.Type] = PdfNames.SigFieldLock;
            lockDictionary[PdfNames.Action] = PdfNames.All;
        }

        internal PdfSignatureLockFieldAction(PdfCosDictionary lockDictionary)
        {
            this.lockDictionary = lockDictionary;
        }

        /// <summary>
        /// Returns the wrapped dictionary itself, which PdfSignatureField stores as the field's
        /// /Lock entry.
        /// </summary>
        internal PdfCosDictionary DisconnectSelection
        {
            get
            {
                return lockDictionary;
            }
        }

        /// <summary>
        /// Gets or sets specifies action.
        /// </summary>
        public PdfSignatureLockType SignatureLockType
        {
            get
            {
                // A missing /Action reads as /All, and any value other than the three known names
                // also falls back to All.
                PdfSignatureLockType actionType = PdfSignatureLockType.All;

                string actionValue = lockDictionary.GetKeyValueAsString("/Action", "/All");

                if (actionValue == "/All")
                {
                    actionType = PdfSignatureLockType.All;
                }
                else if (actionValue == "/Exclude")
                {
                    actionType = PdfSignatureLockType.Exclude;
                }
                else if (actionValue == "/Include")
                {
                    actionType = PdfSignatureLockType.Include;
                }

                return actionType;
            }
            set
            {
                // The enum member's name becomes the PDF name, so Exclude is written as /Exclude.
                lockDictionary[PdfNames.Action] = new PdfCosName("/" + value);
            }
        }

        /// <summary>
        /// Gets or sets list of fields.
        /// </summary>
        public string[] Fields
        {
            get
            {
                // Each array element is read as a string. A /Fields entry that is missing or is
                // not an array yields an empty array rather than null.
                List<string> fieldList = new List<string>();

                PdfCosArray fieldArray = lockDictionary[PdfNames.Fields] as PdfCosArray;

                if (fieldArray != null)
                {
                    for (int i = 0; i < fieldArray.Length; i++)
                    {
                        fieldList.Add(fieldArray.GetElementAsString(i));
                    }
                }

                return fieldList.ToArray();
            }
            set
            {
                // Assigning null sets /Fields to null. Otherwise the names are written in order as
                // PDF strings and replace any earlier list.
                if (value == null)
                {
                    lockDictionary[PdfNames.Fields] = null;
                }
                else
                {
                    PdfCosArray fieldArray = new PdfCosArray();

                    for (int i = 0; i < value.Length; i++)
                    {
                        fieldArray.Add(new PdfCosString(value[i]));
                    }

                    lockDictionary[PdfNames.Fields] = fieldArray;
                }
            }
        }
    }
}
