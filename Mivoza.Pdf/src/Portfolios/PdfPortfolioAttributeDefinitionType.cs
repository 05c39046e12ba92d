using System;

namespace Mivoza.Pdf.Portfolios
{ 
	/// <summary>
	/// Specifies PDF portfolio attribute definition type.
	/// </summary>
	public enum PdfPortfolioAttributeDefinitionType
    {
		/// <summary>
		/// No type.
		/// </summary>
		NoType = -2,

		/// <summary>
		/// Unknown type.
		/// </summary>
		Unknown = -1,

		/// <summary>
		/// Used for defining attribute of type string. 
		/// </summary>
		String = 0,

		/// <summary>
		/// Used for defining attribute of type date.
		/// </summary>
		Date = 1,

		/// <summary>
		/// Used for defining attribute of type number.
		/// </summary>
		Number = 2,

		/// <summary>
		/// Used for sorting by file name.
		/// </summary>
		FileName = 3,

		/// <summary>
		/// Used for sorting by description.
		/// </summary>
		Description = 4,

		/// <summary>
		/// Used for sorting by modification date.
		/// </summary>
		ModDate = 5,

		/// <summary>
		/// Used for sorting by creation date.
		/// </summary>
		CreationDate = 6,

		/// <summary>
		/// Used for sorting by file size.
		/// </summary>
		Size = 7
	}
}
