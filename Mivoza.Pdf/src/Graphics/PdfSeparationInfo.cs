using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Separation information of a page that holds one colorant of a separated document
	/// (/SeparationInfo).
	/// </summary>
	public class PdfSeparationInfo
	{
		private PdfCosDictionary separationDictionary;

		internal PdfSeparationInfo(PdfCosDictionary separationDictionary, PdfFileParser fileParser)
		{
			this.separationDictionary = separationDictionary;
		}

		/// <summary>
		/// Gets the separation dictionary.
		/// </summary>
		public PdfCosDictionary CosDictionary
		{
			get { return separationDictionary; }
		}

		/// <summary>
		/// Gets the name of the colorant of the page (/DeviceColorant).
		/// </summary>
		public string DeviceColorant
		{
			get
			{
				PdfCosObject colorant = separationDictionary["/DeviceColorant"];
				return colorant != null ? colorant.ToString() : null;
			}
		}
	}
}
