using System;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf

{
	/// <summary>
	/// Specifies PDF outline item visual style.
	/// </summary>
	public enum PdfOutlineItemVisualStyle
	{
		/// <summary>
		/// Default visual style.
		/// </summary>
		Default,

		/// <summary>
		/// Italic visual style.
		/// </summary>
		Italic,

		/// <summary>
		/// Bold visual style.
		/// </summary>
		Bold,

		/// <summary>
		/// Italic and bold visual style.
		/// </summary>
		ItalicBold
	};

	/// <summary>
	/// Represents a PdfDocument navigation outline item.
	/// </summary>
	public class PdfOutlineItem
	{
		private PdfCosDictionary itemDictionary;
		private PdfOutlineItem parent;
		private PdfOutlineItemCollection items;
		private PdfAction action;
		private PdfDestination destination;

		/// <summary>
		/// Initializes a new instance of the PdfOutlineItem class.
		/// </summary>
		public PdfOutlineItem()
			: this(new PdfCosDictionaryContainer())
		{
			// Count 0 marks a new item as having no visible descendants, which Expanded reads as
			// expanded.
			itemDictionary[PdfNames.Count] = new PdfCosNumber(0);
		}

		/// <summary>
		/// Initializes a new instance of the PdfOutlineItem class.
		/// </summary>
		internal PdfOutlineItem(PdfCosDictionary dictionary)
		{
			this.items = new PdfOutlineItemCollection(this);
			this.itemDictionary = dictionary;
			if (dictionary[PdfNames.A] != null)
			{
				action = PdfAction.CreateAction(dictionary[PdfNames.A] as PdfCosDictionary);
			}

			if (dictionary[PdfNames.Dest] != null)
			{
				PdfCosArray destArray = dictionary[PdfNames.Dest] as PdfCosArray;
				if (destArray != null)
				{
					// A number as the first element is a page index; anything else is treated as a
					// direct page reference.
					if (destArray[0] is PdfCosNumber)
					{
						destination = new PdfPageNumberDestination(destArray);
					}
					else
					{
						destination = new PdfPageDirectDestination(destArray);
					}
					return;
				}

				PdfCosString namedDestString = dictionary[PdfNames.Dest] as PdfCosString;
				if (namedDestString != null)
				{
					destination = new PdfNamedDestination();
					(destination as PdfNamedDestination).NameObject = namedDestString;
					return;
				}

				PdfCosName namedDestName = dictionary[PdfNames.Dest] as PdfCosName;
				if (namedDestName != null)
				{
					destination = new PdfNamedDestination();
					(destination as PdfNamedDestination).NameObject = new PdfCosString(namedDestName.Value);
				}
			}
		}

		/// <summary>
		/// Gets or sets an underlying cos dictionary object.
		/// </summary>
		internal PdfCosDictionary ItemDictionary
		{
			get
			{
				return itemDictionary;
			}
			set
			{
				itemDictionary = value;
			}
		}

		/// <summary>
		/// Gets underlying cos dictionary object.
		/// </summary>
		public PdfCosDictionary CosDictionary
		{
			get
			{
				return itemDictionary;
			}
		}

		/// <summary>
		/// Gets or sets PDF outline item title.
		/// </summary>
		public string Title
		{
			get
			{
				return itemDictionary.GetKeyValueAsString("/Title", null);
			}
			set
			{
				if (value == null)
				{
					itemDictionary[PdfNames.Title] = null;
				}
				else
				{
					itemDictionary[PdfNames.Title] = new PdfCosString(value);
				}
			}
		}

		/// <summary>
		/// Gets parent outline item.
		/// </summary>
		public PdfOutlineItem Parent
		{
			get
			{
				return parent;
			}
			internal set
			{
				if (value != parent)
				{
					parent = value;
					if (parent != null)
					{
						itemDictionary[PdfNames.Parent] = parent.ItemDictionary;
					}
					else
					{
						itemDictionary[PdfNames.Parent] = null;
					}
				}
			}
		}

		/// <summary>
		/// Gets the collection of the child items.
		/// </summary>
		public PdfOutlineItemCollection Items
		{
			get
			{
				return items;
			}
		}

		/// <summary>
		/// Gets or sets the color of the outline item text.
		/// </summary>
		public PdfRgbColor Color
		{
			get
			{
				PdfCosArray colorArray = itemDictionary[PdfNames.C] as PdfCosArray;

				if (colorArray != null)
				{
					if (colorArray.Length == 3)
					{
						double[] c = colorArray.ToDoubleArray();
						// Components run from 0 to 1 and are scaled to bytes with rounding, e.g.
						// 0.5 gives 128.
						return new PdfRgbColor((byte)(255 * c[0] + 0.5), (byte)(255 * c[1] + 0.5), (byte)(255 * c[2] + 0.5));
					}
				}

				// A missing or non-three-component C entry reads as black.
				return new PdfRgbColor(0, 0, 0);
			}
			set
			{
				if (value != null)
				{
					itemDictionary[PdfNames.C] = new PdfCosArray(value.Components);
				}
				else
				{
					itemDictionary[PdfNames.C] = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets the text style for an outline entry.
		/// </summary>
		public PdfOutlineItemVisualStyle VisualStyle
		{
			get
			{
				int style = itemDictionary.GetKeyValueAsInt("/F", 0);
				// F values above 3 read as Default; the setter maps any out-of-range value to 0.
				if (style > 3)
				{
					style = 0;
				}

				return (PdfOutlineItemVisualStyle)style;
			}
			set
			{
				if (value != VisualStyle)
				{
					int style = (int)value;
					if (style < 0 || style > 3)
					{
						style = 0;
					}

					itemDictionary[PdfNames.F] = new PdfCosNumber(style);
				}
			}
		}

		/// <summary>
		/// Gets or sets the action to be performed when this item is activated.
		/// </summary>
		public PdfAction Action
		{
			get
			{
				return action;
			}
			set
			{
				if (action != value)
				{
					action = value;
					if (action == null)
					{
						itemDictionary[PdfNames.A] = null;
					}
					else
					{
						itemDictionary[PdfNames.A] = action.CosAction;
						// An item keeps either an action or a destination, so setting an action
						// clears Dest and the cached destination.
						itemDictionary[PdfNames.Dest] = null;
						destination = null;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the destination to be displayed when this item is activated.
		/// </summary>
		public PdfDestination Destination
		{
			get
			{
				return destination;
			}
			set
			{
				if (destination != value)
				{
					destination = value;
					if (destination == null)
					{
						itemDictionary[PdfNames.Dest] = null;
					}
					else
					{
						PdfNamedDestination namedDest = value as PdfNamedDestination;
						if (namedDest != null)
						{
							itemDictionary[PdfNames.Dest] = namedDest.NameObject;
						}
						else
						{
							itemDictionary[PdfNames.Dest] = destination.DestinationArray;
						}
						// Setting a destination likewise clears the action entry and the cached
						// action.
						itemDictionary[PdfNames.A] = null;
						action = null;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this item is expanded.
		/// </summary>
		public bool Expanded
		{
			get
			{
				// A negative Count means collapsed; zero, meaning no open descendants, counts as
				// expanded.
				return CountEntry >= 0;
			}
			set
			{
				if (value != Expanded)
				{
					// Negation flips the state while keeping the magnitude of the open-descendant
					// count; at zero it has no effect.
					CountEntry = -CountEntry;
				}
			}
		}

		internal int CountEntry
		{
			get
			{
				return itemDictionary.GetKeyValueAsInt("/Count", 0);
			}
			set
			{
				if (value != CountEntry)
				{
					itemDictionary[PdfNames.Count] = new PdfCosNumber(value);
				}
			}
		}

		#region Overrides
		public override string ToString()
		{
			return Title;
		}
		#endregion
	}
}
