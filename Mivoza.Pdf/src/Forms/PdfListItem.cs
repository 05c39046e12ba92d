using System;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents list box/combo box item.
	/// </summary>
	public class PdfListItem
	{
		string name;
		string value;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfListItem"/> class.
		/// </summary>
		/// <param name="name">Item name. It is shown in the document instead of the value.</param>
		/// <param name="value">Item value.</param>
		public PdfListItem(string name, string value)
		{
			// The constructor accepts an empty value, but the Value setter rejects it.
			if (value == null)
			{
				throw new ArgumentNullException("Value cannot be null.");
			}

			// A null name is stored as an empty string, so Name is never null.
			this.name = (name ?? "");
			this.value = value;
		}

		/// <summary>
		/// Gets or sets item name.
		/// </summary>
		public string Name
		{
			get
			{
				return this.name;
			}
			set { this.name = value == null ? "" : value; }
		}

		/// <summary>
		/// Gets or sets item value.
		/// </summary>
		public string Value
		{
			get
			{
				return this.value;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("Value", "Value cannot be null or empty.");
				}

				this.value = value;
			}
		}

		#region Internal methods

		internal static PdfListItem BatchBuildMenu(string name, string value)
		{
			return new PdfListItem(name, value);
		}

		#endregion
	}
}
