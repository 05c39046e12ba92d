using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.LogicalStructure
{
	// Summary:
	//     Represents a structure element in the logical structure tree.
	public class PdfStructureElement : IPdfStructureElement, IPdfStructureElementContent
	{
		private PdfCosDictionary cosDictionary;

		private PdfStructureElement parent;

		private IPdfStructureElementContent children;

		private PdfPage page;

		private PdfStructureElementCollection references;

		private PdfStructureElementAttributeCollection attributes;

		private PdfAttributeClassCollection classNames;

		private bool generateMarkedContentSequence;

		// Summary:
		//     Initializes a new instance of the Mivoza.Pdf.LogicalStructure.PdfStructureElement
		//     class.
		public PdfStructureElement()
		{
			// A new element always starts with the StructElem type tag and with marked content
			// generation on.
			cosDictionary = new PdfCosDictionaryContainer();
			cosDictionary[PdfNames.Type] = PdfNames.StructElem;
			generateMarkedContentSequence = true;
		}

		// Summary:
		//     Initializes a new instance of the Mivoza.Pdf.LogicalStructure.PdfStructureElement
		//     class.
		//
		// Parameters:
		//   type:
		//     Type name of the structure element.
		public PdfStructureElement(string type)
			: this()
		{
			Type = type;
		}

		internal PdfStructureElement(PdfCosDictionary element, PdfFixedDocument document)
		{
			cosDictionary = element;
			// Registers the wrapper for this dictionary before the children are loaded. A later
			// lookup of the same dictionary can then find this instance.
			document.StructureElements[element] = this;
			PdfCosDictionary pageDictionary = element[PdfNames.Pg] as PdfCosDictionary;
			int num = document.Pages.BatchBuildMenu(pageDictionary);
			// A Pg entry that matches no page in the document leaves the page null instead of
			// failing.
			if (num != -1)
			{
				page = document.Pages[num];
			}
			// The children are loaded before Ref, A and C are read. Those later steps do not
			// depend on the children.
			LoadChildren(element, document);
			PdfCosArray pdfCosArray = element[PdfNames.Ref] as PdfCosArray;
			if (pdfCosArray != null)
			{
				references = new PdfStructureElementCollection(pdfCosArray, document);
			}
			PdfCosArray pdfCosArray2 = element[PdfNames.A] as PdfCosArray;
			if (pdfCosArray2 != null)
			{
				attributes = new PdfStructureElementAttributeCollection(pdfCosArray2);
			}
			PdfCosArray pdfCosArray3 = element[PdfNames.C] as PdfCosArray;
			if (pdfCosArray3 != null)
			{
				classNames = new PdfAttributeClassCollection(pdfCosArray3);
				// C may be an array of class names or a single name, and the array form takes
				// precedence.
				return;
			}
			PdfCosName pdfCosName = element[PdfNames.C] as PdfCosName;
			if (pdfCosName != null)
			{
				classNames = new PdfAttributeClassCollection(pdfCosName);
			}
		}

		// Summary:
		//     Gets Cos dictionary object that represents the structure element.
		public PdfCosDictionary CosDictionary
		{
			get
			{
				return cosDictionary;
			}
		}

		// Summary:
		//     Gets a parent structure element.
		public PdfStructureElement Parent
		{
			get
			{
				return parent;
			}
			internal set
			{
				parent = value;
				// Keeps the P entry in the dictionary in step with the managed parent reference.
				cosDictionary[PdfNames.P] = ((parent == null) ? null : parent.CosDictionary);
			}
		}

		internal PdfCosObject SortTextFile
		{
			get
			{
				return cosDictionary[PdfNames.P];
			}
			set
			{
				// Writes the raw P entry and drops the cached parent object, so Parent returns
				// null until it is set again.
				parent = null;
				cosDictionary[PdfNames.P] = value;
			}
		}

		// Summary:
		//     Gets underlying Cos content.
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfCosObject CosContent
		{
			get
			{
				return cosDictionary;
			}
		}

		// Summary:
		//     Gets or sets a child structure element or container of child structure elements.
		public IPdfStructureElementContent Children
		{
			get
			{
				return children;
			}
			set
			{
				children = value;
				// The K entry always mirrors the new children. Assigning null removes it.
				cosDictionary[PdfNames.K] = ((children == null) ? null : children.CosContent);
				PdfStructureElement pdfStructureElement = children as PdfStructureElement;
				if (pdfStructureElement != null)
				{
					pdfStructureElement.Parent = this;
					return;
				}
				PdfStructureElementContentCollection pdfStructureElementContentCollection = value as PdfStructureElementContentCollection;
				if (pdfStructureElementContentCollection != null)
				{
					// For a collection, the collection itself is pointed at this element, and only
					// items that are structure elements get their Parent set.
					pdfStructureElementContentCollection.ListDevice = this;
					for (int i = 0; i < pdfStructureElementContentCollection.Count; i++)
					{
						pdfStructureElement = (pdfStructureElementContentCollection[i] as PdfStructureElement);
						if (pdfStructureElement != null)
						{
							pdfStructureElement.Parent = this;
						}
					}
				}
			}
		}

		//
		// Summary:
		//     Gets or sets page object to which the structure element belongs, or given indirect
		//     relationship (see PDF 1.7).
		public PdfPage Page
		{
			get
			{
				return page;
			}
			set
			{
				page = value;
				cosDictionary[PdfNames.Pg] = ((page == null) ? null : page.CosDictionary);
			}
		}

		//
		// Summary:
		//     Gets or sets the type of the structure element.
		//
		// Remarks:
		//     You can use PdfStandardStructureTypes class to get list of common structure element
		//     types.
		public string Type
		{
			get
			{
				// When S is missing, the "/" default reduces to an empty string after the leading
				// slash is stripped.
				string text = cosDictionary.GetKeyValueAsString(PdfNames.S, "/");
				if (text.StartsWith("/"))
				{
					text = text.Substring(1);
				}
				text = PdfSyntaxHelper.UnescapeName(text);
				return text;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					cosDictionary[PdfNames.S] = null;
					return;
				}
				// The value is trimmed and given a leading slash before it is stored. "P" and "/P"
				// therefore store the same name.
				value = value.Trim();
				if (!value.StartsWith("/"))
				{
					value = "/" + value;
				}
				value = PdfSyntaxHelper.EscapeName(value, hasLeadingSlash: true);
				cosDictionary[PdfNames.S] = new PdfCosName(value);
			}
		}

		//
		// Summary:
		//     Gets or sets the element identifier, a string giving the unique identifier of
		//     the element.
		public string ID
		{
			get
			{
				return cosDictionary.GetKeyValueAsString(PdfNames.ID, null);
			}
			set
			{
				// An empty string removes the key, so the getter returns null, not "".
				cosDictionary[PdfNames.ID] = ((string.IsNullOrEmpty(value) == true) ? null : new PdfCosString(value));
			}
		}

		//
		// Summary:
		//     Gets or sets back references to other structure elements.
		public PdfStructureElementCollection References
		{
			get
			{
				return references;
			}
			set
			{
				references = value;
				cosDictionary[PdfNames.Ref] = ((references == null) ? null : references.Uncheck);
			}
		}

		//
		// Summary:
		//     Gets or sets the set of attribute objects for the structure element.
		public PdfStructureElementAttributeCollection Attributes
		{
			get
			{
				return attributes;
			}
			set
			{
				attributes = value;
				cosDictionary[PdfNames.A] = ((attributes == null) ? null : attributes.DisconnectSelection);
			}
		}

		//
		// Summary:
		//     Gets or sets list of attribute classes names that pertain to the structure element.
		public PdfAttributeClassCollection ClassNames
		{
			get
			{
				return classNames;
			}
			set
			{
				classNames = value;
				cosDictionary[PdfNames.C] = ((classNames == null) ? null : classNames.CosObject);
			}
		}

		//
		// Summary:
		//     Gets or sets revision number, an integer that shall be incremented each time
		//     the attributes of the structure element are changed.
		public int Revision
		{
			get
			{
				return cosDictionary.GetKeyValueAsInt(PdfNames.R, 0);
			}
			set
			{
				// A negative revision removes the key, and the getter then reads 0.
				cosDictionary[PdfNames.R] = ((value >= 0) ? new PdfCosNumber(value) : null);
			}
		}

		//
		// Summary:
		//     Gets or sets the title of the structure element.
		public string Title
		{
			get
			{
				return cosDictionary.GetKeyValueAsString(PdfNames.T, null);
			}
			set
			{
				cosDictionary[PdfNames.T] = ((string.IsNullOrEmpty(value) == true) ? null : new PdfCosString(value));
			}
		}

		//
		// Summary:
		//     Gets or sets the default language of the structure element.
		public string Language
		{
			get
			{
				return cosDictionary.GetKeyValueAsString(PdfNames.Lang, null);
			}
			set
			{
				cosDictionary[PdfNames.Lang] = ((string.IsNullOrEmpty(value) == true) ? null : new PdfCosString(value));
			}
		}

		//
		// Summary:
		//     Gets or sets a description of the structure element, in human-readable form,
		//     suitable for replacing the element and its children.
		public string AlternateDescription
		{
			get
			{
				return cosDictionary.GetKeyValueAsString(PdfNames.Alt, null);
			}
			set
			{
				cosDictionary[PdfNames.Alt] = ((string.IsNullOrEmpty(value) == true) ? null : new PdfCosString(value));
			}
		}

		//
		// Summary:
		//     Gets or sets the expanded form of an abbreviation.
		public string ExpandedForm
		{
			get
			{
				return cosDictionary.GetKeyValueAsString(PdfNames.E, null);
			}
			set
			{
				cosDictionary[PdfNames.E] = ((string.IsNullOrEmpty(value) == true) ? null : new PdfCosString(value));
			}
		}

		//
		// Summary:
		//     Gets or sets exact replacement for the structure element and its children.
		public string ActualText
		{
			get
			{
				return cosDictionary.GetKeyValueAsString(PdfNames.ActualText, null);
			}
			set
			{
				// Unlike Title and ID, an empty string is stored here and only null removes the
				// key.
				cosDictionary[PdfNames.ActualText] = ((value == null) ? null : new PdfCosString(value));
			}
		}

		//
		// Summary:
		//     Gets or sets phonetic alphabet used by the Phoneme attribute.
		public string PhoneticAlphabet
		{
			get
			{
				return cosDictionary.GetKeyValueAsString(PdfNames.PhoneticAlphabet, null);
			}
			set
			{
				cosDictionary[PdfNames.PhoneticAlphabet] = ((value == null) ? null : new PdfCosString(value));
			}
		}

		//
		// Summary:
		//     Gets or sets phonetic representation of the text; should be used with the PhoneticAlphabet
		//     property.
		public string Phoneme
		{
			get
			{
				return cosDictionary.GetKeyValueAsString(PdfNames.Phoneme, null);
			}
			set
			{
				cosDictionary[PdfNames.Phoneme] = ((value == null) ? null : new PdfCosString(value));
			}
		}

		//
		// Summary:
		//     Gets or sets value that indicates whether marked content sequence should be automatically
		//     generated.
		public bool GenerateMarkedContentSequence
		{
			get
			{
				return generateMarkedContentSequence;
			}
			set
			{
				generateMarkedContentSequence = value;
			}
		}

		//
		// Summary:
		//     Appends a given object to the end of the children collection.
		//
		// Parameters:
		//   child:
		//     The object to be appended to the end of the children collection.
		public void AppendChild(IPdfStructureElementContent child)
		{
			if (Children == null)
			{
				// The first child is stored directly and is not wrapped in a collection.
				Children = child;
			}
			else
			{
				PdfStructureElementContentCollection pdfStructureElementContentCollection = Children as PdfStructureElementContentCollection;
				if (pdfStructureElementContentCollection == null)
				{
					// A single existing child is promoted into a new collection before the second
					// child is appended. This keeps K as a single object or an array.
					pdfStructureElementContentCollection = new PdfStructureElementContentCollection();
					pdfStructureElementContentCollection.Add(Children);
					Children = pdfStructureElementContentCollection;
				}
				// Adding to a collection already assigned as Children goes through the
				// collection's own Add, so Children is not reassigned.
				pdfStructureElementContentCollection.Add(child);
			}
		}

		private void LoadChildren(PdfCosDictionary element, PdfFixedDocument document)
		{
			PdfCosArray pdfCosArray = element[PdfNames.K] as PdfCosArray;
			if (pdfCosArray != null)
			{
				children = new PdfStructureElementContentCollection(this, pdfCosArray, document);
			}
			else
			{
				// A non-array K goes through PublishDevice, so a missing K leaves children null.
				children = PublishDevice(this, element[PdfNames.K], document);
			}
		}

		internal static IPdfStructureElementContent PublishDevice(PdfStructureElement parent, PdfCosObject element, PdfFixedDocument document)
		{
			IPdfStructureElementContent pdfStructureElementContent = null;
			PdfCosNumber pdfCosNumber = element as PdfCosNumber;
			if (pdfCosNumber != null)
			{
				// An integer K is a marked content identifier, not a nested element.
				pdfStructureElementContent = new PdfMarkedContentSequenceIdentifier(pdfCosNumber);
			}
			else
			{
				PdfCosDictionary pdfCosDictionary = element as PdfCosDictionary;
				if (pdfCosDictionary != null)
				{
					string keyValueAsString = pdfCosDictionary.GetKeyValueAsString(PdfNames.Type, "");
					// Dictionaries are told apart by their Type entry. Only MCR and OBJR get
					// special handling, and every other dictionary is treated as a nested
					// structure element.
					if (keyValueAsString == "/MCR")
					{
						pdfStructureElementContent = new PdfMarkedContentReference(pdfCosDictionary);
					}
					else if (keyValueAsString == "/OBJR")
					{
						pdfStructureElementContent = new PdfObjectReference(pdfCosDictionary);
					}
					else
					{
						pdfStructureElementContent = new PdfStructureElement(pdfCosDictionary, document);
						(pdfStructureElementContent as PdfStructureElement).Parent = parent;
					}
				}
			}
			// Returns null for any other object kind, including null.
			return pdfStructureElementContent;
		}
	}
}
