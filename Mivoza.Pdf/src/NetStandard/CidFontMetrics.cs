/*
 * Metrics for composite fonts, which look up widths by CID in a dictionary filled from /W and fall
 * back to a default width. When the assigned encoding is ShiftJisEncoding, unlisted codes below
 * 128 or from 161 to 223 get half the default width.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
	class CidFontMetrics : PdfFontMetrics
	{
		private Dictionary<int, double> _cidWidthsTable;
		private bool _suportsVerticalWriting;
		private PdfEncoding _encoding;
		private double _defaultWidth;

		internal CidFontMetrics(string name, double ascent, double descent, double leading, double capHeight, double xHeight, double stemV, double stemH, double averageWidth, double maxWidth, double[] boundingBox) : 
			base(name, ascent, descent, leading, capHeight, xHeight, stemV, stemH, averageWidth, maxWidth, boundingBox)
		{
			_cidWidthsTable = new Dictionary<int, double>();
			_suportsVerticalWriting = false;
		}

		internal Dictionary<int, double> CharWidthTable
		{
			get
			{
				return _cidWidthsTable;
			}
			set
			{
				_cidWidthsTable = value;
			}
		}

		internal PdfEncoding Encoding
		{
			get
			{
				return _encoding;
			}
			set
			{
				_encoding = value;
				// Recomputed on every assignment, so the halving always follows the current
				// encoding.
				_suportsVerticalWriting = _encoding is ShiftJisEncoding;
			}
		}

		internal double DefaultWidth
		{
			get
			{
				return _defaultWidth;
			}
			set
			{
				_defaultWidth = value;
			}
		}

		/// <summary>
		/// A listed CID returns its width truncated to an int. For an unlisted code with a default
		/// of 1000 under ShiftJisEncoding, code 65 gives 500 and code 300 gives 1000.
		/// </summary>
		internal override int GetCharWidth(int charCode)
		{
			double v = 0;
			if (!_cidWidthsTable.TryGetValue(charCode, out v))
			{
				v = _defaultWidth;

				if (_suportsVerticalWriting)
				{
					if ((charCode < 128) || ((charCode >= 161) && (charCode <= 223)))
					{
						v = v / 2;
					}
				}
			}
			return (int)v;
		}
	}
}
