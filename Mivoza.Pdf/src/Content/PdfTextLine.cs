/*
 * Builds one line of text from its fragments. Parse joins their text and takes the line's corners
 * from the first and last fragments, so Text stays null until Parse runs.
 */
using System;
using System.Text;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	public class PdfTextLine
	{
		#region Private fields.

		string _Text;
		PdfTextFragmentCollection _TextFragments;
		PdfPoint[] _LineCorners;

		#endregion Private fields.

		#region Constructor.

		internal PdfTextLine()
		{
			_LineCorners = new PdfPoint[4];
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

		public PdfPoint[] LineCorners
		{
			get
			{
				return _LineCorners;
			}
		}

		#endregion Public methods and properties.

		public override string ToString()
		{
			return _Text;
		}

		#region Internal methods.

		internal void Parse(double spaceLengthThreshold)
		{
			var builder = new StringBuilder();

			if (_TextFragments.Count > 0)
			{
				builder.Append(_TextFragments[0].Text);
			}

			for (int i = 1; i < _TextFragments.Count; i++)
			{
				// Inserts a space when the gap from the previous fragment's corner 2 to this
				// fragment's corner 0 exceeds font size times the threshold. With size 10 and
				// threshold 0.2 the gap must be above 2, and no space is added if the fragment
				// already starts with one.
				if (Math.Abs(_TextFragments[i].FragmentCorners[0].X - _TextFragments[i - 1].FragmentCorners[2].X)
					> _TextFragments[i].TransformedFontSize * spaceLengthThreshold)
				{
					if (_TextFragments[i].Text.Length == 0 || _TextFragments[i].Text[0] != ' ')
					{
						builder.Append(" ");
					}
				}

				builder.Append(_TextFragments[i].Text);
			}

			_Text = builder.ToString();

			// Needs at least one fragment, since corners 0 and 3 come from the first fragment and
			// corners 1 and 2 from the last.
			_LineCorners[0] = new PdfPoint(_TextFragments[0].FragmentCorners[0]);
			_LineCorners[3] = new PdfPoint(_TextFragments[0].FragmentCorners[3]);

			_LineCorners[1] = new PdfPoint(_TextFragments[_TextFragments.Count - 1].FragmentCorners[1]);
			_LineCorners[2] = new PdfPoint(_TextFragments[_TextFragments.Count - 1].FragmentCorners[2]);
		}

		#endregion Internal methods.
	}
}
