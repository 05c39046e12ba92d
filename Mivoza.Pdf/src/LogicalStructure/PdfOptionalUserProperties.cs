using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.LogicalStructure
{
	/// <summary>
	/// An array that holds properties associated with an element.
	/// </summary>
	public class PdfUserProperties : PdfStructureElementAttribute
	{
		private PdfUserPropertyCollection properties;

		/// <summary>
		/// Constructs a new user properties attribute.
		/// </summary>
		public PdfUserProperties()
		{
			CosDictionary[PdfNames.O] = PdfNames.UserProperties;
			properties = new PdfUserPropertyCollection();
			CosDictionary[PdfNames.P] = properties.DisconnectSelection;
		}

		/// <summary>
		/// Loading leaves the property list unset, so Properties returns null for an attribute that
		/// was read from a file.
		/// </summary>
		internal PdfUserProperties(PdfCosDictionary dictionary) : base(dictionary)
		{
		}

		/// <summary>
		/// An array of user properties.
		/// </summary>
		/// <remarks>
		/// If the Name property is the attribute name, the value of property is looked up in the RoleMap stream. 
		/// If the name is not found in the RoleMap stream, a conforming reader can discard the property.
		/// </remarks>
		public PdfUserPropertyCollection Properties
		{
			get
			{
				return properties;
			}
		}
	}

	/// <summary>
	/// A property associated with an element.
	/// </summary>
	public class PdfUserProperty
	{
		private PdfCosDictionary cosDictionary;

		/// <summary>
		/// Constructs a new property.
		/// </summary>
		public PdfUserProperty()
		{
			cosDictionary = new PdfCosDictionary();
			cosDictionary[PdfNames.N] = new PdfCosString("NoName");
			cosDictionary[PdfNames.V] = new PdfCosString("No Value");
		}

		internal PdfUserProperty(PdfCosDictionary dictionary)
		{
			this.cosDictionary = dictionary;
		}

		internal PdfCosDictionary DisconnectSelection
		{
			get
			{
				return cosDictionary;
			}
		}

		/// <summary>
		/// A text string representing the name of the property.
		/// </summary>
		/// <remarks>
		/// If the name is not found in the RoleMap stream, a conforming reader can discard the property.
		/// </remarks>
		public string Name
		{
			get
			{
				return cosDictionary.GetKeyValueAsString(PdfNames.N, null);
			}
			set
			{
				// An empty name is refused as well as null, although the exception is the null
				// kind.
				if (string.IsNullOrEmpty(value))
					throw new System.ArgumentNullException("Name cannot be null.");

				cosDictionary[PdfNames.N] = new PdfCosString(value);
			}
		}

		/// <summary>
		/// The value of the property.
		/// </summary>
		public PdfCosObject Value
		{
			get
			{
				return cosDictionary[PdfNames.V];
			}
			set
			{
				if (value == null)
					throw new System.ArgumentNullException("Value cannot be null.");

				cosDictionary[PdfNames.V] = value;
			}
		}

		/// <summary>
		/// A text string that can be used to represent the value of the property with a format appropriate to the application's user.
		/// </summary>
		public string FormattedValue
		{
			get
			{
				return cosDictionary.GetKeyValueAsString(PdfNames.F, null);
			}
			set
			{
				// Null removes F instead of writing an empty string.
				cosDictionary[PdfNames.F] = value == null ? null : new PdfCosString(value);
			}
		}

		/// <summary>
		/// If true, indicates that the property value should be hidden from the user. 
		/// Applications may use this to hide internal property values such as arbitrary database objects.
		/// </summary>
		public bool Hidden
		{
			get
			{
				// Reads false when H is missing.
				return cosDictionary.GetKeyValueAsBool(PdfNames.H, false);
			}
			set
			{
				cosDictionary[PdfNames.H] = new PdfCosBoolean(value);
			}
		}
	}

	/// <summary>
	/// Keeps user property objects and the file's array in step, index for index.
	/// </summary>
	public class PdfUserPropertyCollection : Collection<PdfUserProperty>
	{
		private PdfCosArray cosArray;

		public PdfUserPropertyCollection()
		{
			cosArray = new PdfCosArray();
		}

		/// <summary>
		/// Wraps the given array without adding list items, so the list starts empty even when the
		/// array already has entries.
		/// </summary>
		internal PdfUserPropertyCollection(PdfCosArray array)
		{
			this.cosArray = array;
		}

		internal PdfCosObject DisconnectSelection
		{
			get
			{
				return cosArray;
			}
		}

		protected override void InsertItem(int index, PdfUserProperty newItem)
		{
			base.InsertItem(index, newItem);

			cosArray.Insert(index, newItem.DisconnectSelection);
		}
		protected override void SetItem(int index, PdfUserProperty newItem)
		{
			base.SetItem(index, newItem);

			cosArray[index] = newItem.DisconnectSelection;
		}
		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);

			cosArray.RemoveAt(index);
		}
		protected override void ClearItems()
		{
			base.ClearItems();

			cosArray.Clear();
		}
	}
}
