/*
 * Base for everything drawn from a content stream. Subclasses set the object type, and the base
 * holds the owner container, transformation matrix, graphics state, resource key and optional
 * content group. StructureElement is resolved lazily from the document's structure tree when it is
 * read.
 */
using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.Content
{
	public abstract class PdfVisualObject
	{
		#region Protected fields.

		protected PdfContentStreamContainer _Owner;
		protected PdfVisualObjectType _Type;

		#endregion Protected fields.

		#region Private fields.

		PdfMatrix _CTM;
		PdfVisualObjectGraphicsState _GraphicsState;
		int _ResourceKey;
		PdfStructureElement _StructureElement;
		PdfOptionalContentGroup _OptionalContentGroup;

		#endregion Private fields.

		#region Constructor.

		internal PdfVisualObject(PdfContentStreamContainer owner)
		{
			_Owner = owner;
			// -1 marks that no index into a marked-content array is known, and StructureElement
			// then skips the array lookup.
			_ResourceKey = -1;
		}
		#endregion Constructor.

		#region Public methods and properties.

		public PdfVisualObjectType Type
		{
			get
			{
				return _Type;
			}
		}

		public PdfMatrix CTM
		{
			get
			{
				return _CTM;
			}
			internal set
			{
				_CTM = value;
			}
		}

		public virtual PdfVisualRectangle VisualBounds
		{
			get
			{
				return new PdfVisualRectangle();
			}
		}

		public PdfVisualObjectGraphicsState GraphicsState
		{
			get
			{
				return _GraphicsState;
			}
			internal set
			{
				_GraphicsState = value;
			}
		}

		#endregion Public methods and properties.

		#region Internal properties.

		internal int ResourceKey
		{
			get
			{
				return _ResourceKey;
			}
			set
			{
				_ResourceKey = value;
			}
		}

		public PdfStructureElement StructureElement
		{
			get
			{
				if (_StructureElement == null)
				{
					// Walks JoinPackage links to the outermost container, which is expected to be
					// a page so that the document and its structure tree can be reached.
					PdfContentStreamContainer container = _Owner;
					while (container.JoinPackage != null)
					{
						container = container.JoinPackage;
					}

					PdfPage page = container as PdfPage;
					PdfStructureTree structureTree = page.Document.StructureTree;
					if (structureTree != null)
					{
						// The parent tree key comes from the immediate owner, not the outer page.
						// A value of -1 means no entry, and the element stays null.
						int structParents = _Owner.SaveDialog;
						var parentTree = structureTree.AllocateCommand;
						if (parentTree != null && structParents != -1)
						{
							PdfCosObject parentTreeEntry = parentTree.Get(structParents);
							PdfCosDictionary markedContentDictionary = parentTreeEntry as PdfCosDictionary;
							PdfCosArray markedContentArray = parentTreeEntry as PdfCosArray;
							// A parent tree entry is either a single dictionary or an array
							// indexed by ResourceKey. An out-of-range key leaves the dictionary
							// null.
							if (markedContentArray != null && _ResourceKey >= 0)
							{
								if (_ResourceKey < markedContentArray.Length)
								{
									markedContentDictionary = markedContentArray[_ResourceKey] as PdfCosDictionary;
								}
							}

							if (markedContentDictionary != null)
							{
								// Only a found element is cached. A miss leaves the field null, so
								// the lookup runs again on the next read.
								page.Document.StructureElements.TryGetValue(markedContentDictionary, out _StructureElement);
							}
						}
					}
				}

				return _StructureElement;
			}
		}

		public PdfOptionalContentGroup OptionalContentGroup
		{
			get
			{
				return _OptionalContentGroup;
			}
			internal set
			{
				_OptionalContentGroup = value;
			}
		}
		#endregion Internal properties.
	}
}
