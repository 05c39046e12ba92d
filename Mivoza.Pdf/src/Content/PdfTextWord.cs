/*
 * Represents one extracted word. The text is fixed at construction, and the word's corners are
 * derived whenever fragments are assigned.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	public class PdfTextWord
	{
		#region Private fields.

		string _Text;
		PdfTextFragmentCollection _TextFragments;
		PdfPoint[] _WordCorners;

		#endregion Private fields.

		#region Constructor.

		internal PdfTextWord(string text)
		{
			_Text = text;
			_WordCorners = new PdfPoint[4];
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

				// Corners 0 and 3 come from the first fragment and 1 and 2 from the last, so the
				// assigned collection needs at least one fragment. Until this setter runs, the
				// four corners hold the array's default values.
				_WordCorners[0] = new PdfPoint(_TextFragments[0].FragmentCorners[0]);
				_WordCorners[3] = new PdfPoint(_TextFragments[0].FragmentCorners[3]);

				_WordCorners[1] = new PdfPoint(_TextFragments[_TextFragments.Count - 1].FragmentCorners[1]);
				_WordCorners[2] = new PdfPoint(_TextFragments[_TextFragments.Count - 1].FragmentCorners[2]);
			}
		}

		public PdfPoint[] WordCorners
		{
			get
			{
				return _WordCorners;
			}
		}

		#endregion Public methods and properties.

		public override string ToString()
		{
			return _Text;
		}
	}
}
