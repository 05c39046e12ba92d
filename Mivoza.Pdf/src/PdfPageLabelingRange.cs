using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
	/// <summary>
	/// A range of pages sharing one page label style (an entry of the /PageLabels number
	/// tree).
	/// </summary>
	public class PdfPageLabelingRange
	{
		private int startPageIndex;
		private PdfCosDictionary labelDictionary;

		internal PdfPageLabelingRange(int startPageIndex, PdfCosDictionary labelDictionary)
		{
			this.startPageIndex = startPageIndex;
			this.labelDictionary = labelDictionary;
		}

		/// <summary>
		/// Gets the index of the first page of the range.
		/// </summary>
		public int StartPageIndex
		{
			get { return startPageIndex; }
		}

		/// <summary>
		/// Gets the page label dictionary (/S, /P, /St).
		/// </summary>
		public PdfCosDictionary CosDictionary
		{
			get { return labelDictionary; }
		}
	}
}
