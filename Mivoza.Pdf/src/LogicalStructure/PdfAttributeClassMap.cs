/*
 * Holds a COS dictionary that maps attribute class names either to a single attribute's dictionary
 * or to what an attribute collection supplies. Every method that takes a name first normalises it
 * the same way: trim, add a leading slash if missing, then escape. GetNames reverses only the
 * slash step.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
using System;

namespace Mivoza.Pdf.LogicalStructure
{
    public class PdfAttributeClassMap
    {
        PdfCosDictionary cosDict;

        public PdfAttributeClassMap()
        {
            this.cosDict = new PdfCosDictionaryContainer();
        }

        internal PdfAttributeClassMap(PdfCosDictionary cosDict)
        {
            this.cosDict = cosDict;
        }

        /// <summary>
        /// Gets cos dictionary.
        /// </summary>
        public PdfCosDictionary CosDictionary
        {
            get
            {
                return cosDict;
            }
        }

        /// <summary>
        /// Creates attribute mapping.
        /// </summary>
        /// <param name="name">Attribute name.</param>
        /// <param name="attribute">Attribute object.</param>
        public void CreateMapping(string name, PdfStructureElementAttribute attribute)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            if (attribute == null)
            {
                throw new ArgumentNullException("attribute");
            }
            
            name = name.Trim();

            if (!name.StartsWith("/"))
            {
                name = "/" + name;
            }

            name = PdfSyntaxHelper.EscapeName(name, true);

            // Assigning by key replaces any mapping already stored under the same normalised name;
            // for example " H1" and "/H1" both become the key "/H1" before escaping.
            cosDict[name] = attribute.CosDictionary;
        }

        /// <summary>
        /// Creates attribute mapping.
        /// </summary>
        /// <param name="name">Mapping name.</param>
        /// <param name="attributes">Single or array attributes.</param>
        public void CreateMapping(string name, PdfStructureElementAttributeCollection attributes)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            if (attributes == null)
            {
                throw new ArgumentNullException("attribute");
            }
            
            name = name.Trim();

            if (!name.StartsWith("/"))
            {
                name = "/" + name;
            }

            name = PdfSyntaxHelper.EscapeName(name, true);

            // Stores the object returned by the collection's DisconnectSelection, not the
            // collection itself.
            cosDict[name] = attributes.DisconnectSelection;
        }

        /// <summary>
        /// Removes attribute mapping.
        /// </summary>
        /// <param name="name">Attribute name.</param>
        public void RemoveMapping(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            
            name = name.Trim();

            if (!name.StartsWith("/"))
            {
                name = "/" + name;
            }

            name = PdfSyntaxHelper.EscapeName(name, true);

            // Uses the same normalised key as CreateMapping, so a name given with or without a
            // leading slash removes the same entry.
            cosDict.RemoveKey(name);
        }

        public string[] GetNames()
        {
            string[] keys = cosDict.Keys;

            for (int i = 0; i < keys.Length; i++)
            {
                // Drops the first character of each key, the slash. The rest is not unescaped, so
                // escaped characters come back in escaped form.
                keys[i] = keys[i].Substring(1);
            }

            return keys;
        }
    }
}
