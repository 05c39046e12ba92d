using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Group attributes of a form XObject (its /Group dictionary).
	/// </summary>
	public class PdfGroupXObject
	{
		/// <summary>
		/// The group attributes dictionary.
		/// </summary>
		protected PdfCosDictionary cosGroup;

		/// <summary>
		/// Creates an empty group dictionary.
		/// </summary>
		public PdfGroupXObject()
		{
			cosGroup = new PdfCosDictionary();
			cosGroup[PdfNames.Type] = PdfNames.Group;
		}

		internal PdfGroupXObject(PdfCosDictionary groupDictionary)
		{
			cosGroup = groupDictionary;
		}

		/// <summary>
		/// Gets the group dictionary.
		/// </summary>
		public PdfCosDictionary CosDictionary
		{
			get { return cosGroup; }
		}

		/// <summary>
		/// Wraps a /Group dictionary: a transparency group (/S /Transparency) or a plain group.
		/// </summary>
		internal static PdfGroupXObject BatchBuildMenu(PdfCosDictionary groupDictionary)
		{
			if (groupDictionary.GetKeyValueAsString(PdfNames.S, "") == "/Transparency")
			{
				return new PdfTransparencyGroup(groupDictionary);
			}
			return new PdfGroupXObject(groupDictionary);
		}
	}
}
