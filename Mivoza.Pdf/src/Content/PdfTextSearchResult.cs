/*
 * Pairs a matched string with the fragments it spans. The text is fixed at construction, while the
 * fragments are assigned later.
 */
using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	public class PdfTextSearchResult
	{
		#region Private fields.

		string _Text;
		PdfTextFragmentCollection _TextFragments;

		#endregion Private fields.

		#region Constructor.

		internal PdfTextSearchResult(string text)
		{
			_Text = text;
		}

		#endregion Constructor.

		#region Public methods and properties.

		public string Text
		{
			get
			{
				return _Text;
			}
		}

		public PdfTextFragmentCollection TextFragments
		{
			get
			{
				return _TextFragments;
			}
			internal set
			{
				_TextFragments = value;
			}
		}

		public PdfVisualRectangle VisualBounds
		{
			get
			{
				// Uses only the first fragment's corners 0 and 3 and the last fragment's corners 1
				// and 2, so middle fragments never widen the box, and at least one fragment is
				// required. Corners (10,100), (10,112), (60,100) and (60,112) give a rectangle at
				// (10,100) of width 50 and height 12.
				PdfPoint pt0 = _TextFragments[0].FragmentCorners[0];
				PdfPoint pt1 = _TextFragments[0].FragmentCorners[3];
				PdfPoint pt2 = _TextFragments[_TextFragments.Count - 1].FragmentCorners[1];
				PdfPoint pt3 = _TextFragments[_TextFragments.Count - 1].FragmentCorners[2];

				double minX = Math.Min(Math.Min(pt0.X, pt2.X), Math.Min(pt3.X, pt1.X));
				double minY = Math.Min(Math.Min(pt0.Y, pt2.Y), Math.Min(pt3.Y, pt1.Y));
				double maxX = Math.Max(Math.Max(pt0.X, pt2.X), Math.Max(pt3.X, pt1.X));
				double maxY = Math.Max(Math.Max(pt0.Y, pt2.Y), Math.Max(pt3.Y, pt1.Y));

				return new PdfVisualRectangle(minX, minY, maxX - minX, maxY - minY);
			}
		}

		#endregion Public methods and properties.

		public override string ToString()
		{
			return _Text;
		}
	}
}
