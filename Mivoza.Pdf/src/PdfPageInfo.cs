using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Information about a page of a file, read without loading the page itself.
	/// </summary>
	public class PdfPageInfo
	{
		private PdfCosDictionary pageDictionary;
		private PdfSeparationInfo separationInfo;

		internal PdfPageInfo(PdfCosDictionary pageDictionary)
		{
			this.pageDictionary = pageDictionary;
		}

		/// <summary>
		/// Gets the page dictionary.
		/// </summary>
		public PdfCosDictionary CosDictionary
		{
			get { return pageDictionary; }
		}

		/// <summary>
		/// Gets the separation information of the page (/SeparationInfo), or null.
		/// </summary>
		public PdfSeparationInfo SeparationInfo
		{
			get { return separationInfo; }
			internal set { separationInfo = value; }
		}
	}
}
