/*
 * Wraps a named destination: a name object paired with a dictionary whose D entry holds the target
 * array. Named instances clear the inherited array and keep the name as a string or name object.
 * The target is kept as a page-number or direct page destination that shares its array with the D
 * entry. The collection stores NameObject and the SaveToolbar dictionary side by side, so changes
 * made through Name or Destination reach its flat array without reinserting.
 */
using System;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// Represents PDF named destination. Destination that is consist of string 
    /// identifier and possibly new destination object.
    /// </summary>
    public class PdfNamedDestination : PdfDestination
    {
        #region Variables

        private Mivoza.Pdf.Core.Cos.PdfCosDictionary destinationDictionary;
        private Mivoza.Pdf.Core.Cos.PdfCosObject nameObject;
        private PdfDestination destination;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfNamedDestination class.
        /// </summary>
        public PdfNamedDestination()
            : base()
        {
            // A named destination has no array of its own; its target lives in the dictionary's D
            // entry and in the Destination property.
            DestinationArray = null;
            // Without a caller-supplied name, the identifier is the current tick count written as
            // a decimal string.
            nameObject = new Core.Cos.PdfCosString(DateTime.Now.Ticks.ToString());
            destinationDictionary = new Core.Cos.PdfCosDictionaryContainer();
            type = PdfDestinationType.NamedDestination;
        }

        /// <summary>
        /// Initializes a new instance of the PdfNamedDestination class.
        /// </summary>
        public PdfNamedDestination(string name)
            : base()
        {
            // Whitespace-only names are rejected like null, and an empty string fails too, since
            // trimming leaves it empty.
            if (name == null || name.Trim() == "")
            {
                throw new ArgumentNullException("name");
            }

            DestinationArray = null;
            nameObject = new Core.Cos.PdfCosString(name);
            destinationDictionary = new Core.Cos.PdfCosDictionaryContainer();
            type = PdfDestinationType.NamedDestination;
        }

        /// <summary>
        /// Built from a dictionary read from a document. The name object is not set here; the
        /// collection assigns NameObject right after construction.
        /// </summary>
        internal PdfNamedDestination(Mivoza.Pdf.Core.Cos.PdfCosDictionary dictionary)
            : base()
        {
            DestinationArray = null;
            destinationDictionary = dictionary;
            Mivoza.Pdf.Core.Cos.PdfCosArray destinationArray = dictionary[PdfNames.D] as Mivoza.Pdf.Core.Cos.PdfCosArray;
            if (destinationArray != null)
            {
                // A number in the first slot means the target is given by page number; anything
                // else makes a direct page destination. Both wrap the same array object as the D
                // entry, so edits through Destination change the dictionary in place.
                if (destinationArray[0] is Mivoza.Pdf.Core.Cos.PdfCosNumber)
                {
                    destination = new PdfPageNumberDestination(destinationArray);
                }
                else
                {
                    destination = new PdfPageDirectDestination(destinationArray);
                }
            }

            type = PdfDestinationType.NamedDestination;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Exposes the dictionary that the collection stores as the value half of each name/value
        /// pair.
        /// </summary>
        internal Core.Cos.PdfCosDictionary SaveToolbar
        {
            get { return destinationDictionary; }
        }

        internal Core.Cos.PdfCosObject NameObject
        {
            get { return nameObject; }
            set { nameObject = value; }
        }

        /// <summary>
        /// Gets and sets identifier of the destination in the destination tree.
        /// </summary>
        public string Name
        {
            get
            {
                string name = "";
                // Only string and name objects yield text; any other object type reads as an empty
                // string.
                switch (nameObject.Type)
                {
                    case Core.Cos.PdfCosObjectType.String:
                        name = (nameObject as Core.Cos.PdfCosString).Value;
                        break;
                    case Core.Cos.PdfCosObjectType.Name:
                        name = (nameObject as Core.Cos.PdfCosName).Value;
                        break;
                }

                return name;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("Name");
                }

                // The existing object is changed in place rather than replaced, so a collection
                // array already holding it sees the new name. Other object types ignore the value.
                switch (nameObject.Type)
                {
                    case Core.Cos.PdfCosObjectType.String:
                        (nameObject as Core.Cos.PdfCosString).Value = value;
                        break;
                    case Core.Cos.PdfCosObjectType.Name:
                        (nameObject as Core.Cos.PdfCosName).Value = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Gets and sets destination.
        /// </summary>
        public PdfDestination Destination
        {
            get
            {
                return destination;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Destination");
                }

                destination = value;
                // Stores the target's array object itself as D, so later edits to the assigned
                // destination's mode or coordinates also show in this dictionary.
                destinationDictionary[Core.PdfNames.D] = (Core.Cos.PdfCosObject)destination.DestinationArray;
            }
        }

        #endregion
    }
}
