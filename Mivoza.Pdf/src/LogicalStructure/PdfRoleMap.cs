/*
 * Wraps the role map dictionary, whose keys are structure type names and whose values are the
 * names those types map to. Keys and values are stored as COS names with a leading slash, and both
 * the indexer and Keys strip that slash on the way out. Assigning null to an entry sets it to
 * null.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.LogicalStructure
{
    public class PdfRoleMap
    {
        PdfCosDictionary cosDict;

        public PdfRoleMap()
        {
            this.cosDict = new PdfCosDictionaryContainer();
        }

        internal PdfRoleMap(PdfCosDictionary cosDict)
        {
            this.cosDict = cosDict;
        }

        /// <summary>
        /// Gets Cos object.
        /// </summary>
        internal PdfCosDictionary CosObject
        {
            get
            {
                return cosDict;
            }
        }

        /// <summary>
        /// Gets or sets structure type mapping.
        /// </summary>
        public string this[string structureType]
        {
            get
            {
                if(structureType == null)
                {
                    throw new System.ArgumentNullException("structureType cannot be null.");
                }

                // The slash is always prepended here, so the structure type must be given without
                // one. The value's slash is cut off and the rest unescaped.
                string mapping = cosDict.GetKeyValueAsString("/" + structureType, null);
                
                if (mapping != null)
                {
                    mapping = PdfSyntaxHelper.UnescapeName(mapping.Substring(1));
                }

                return mapping;
            }
            set
            {
                if (structureType == null)
                {
                    throw new System.ArgumentNullException("structureType cannot be null.");
                }
                
                if (!structureType.StartsWith("/"))
                {
                    structureType = "/" + structureType;
                }

                string mapping = "/";
                bool handledMapping = false;

                // A value that already starts with a slash gets no extra prefix and is escaped
                // with the flag true, while "P" becomes "/" plus EscapeName("P", false).
                if(value != null && value.StartsWith("/"))
                {
                    mapping = "";
                    handledMapping = true;
                }

                if (value != null)
                {
                    cosDict[structureType] = new PdfCosName(mapping + PdfSyntaxHelper.EscapeName(value, handledMapping));
                }
                else
                {
                    cosDict[structureType] = null;
                }
            }
        }

        public string[] Keys
        {
            get
            {
                string[] keys = cosDict.Keys;

                for (int i = 0; i < keys.Length; i++)
                {
                    // Only the leading slash is removed; keys are not unescaped, unlike values
                    // read through the indexer.
                    keys[i] = keys[i].Substring(1);
                }

                return keys;
            }
        }
    }
}
