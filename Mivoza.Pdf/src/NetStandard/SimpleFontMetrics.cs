/*
 * Metrics for simple fonts, holding one integer width for each single-byte code;
 * PdfFontMetrics.Load fills the table.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
	class SimpleFontMetrics : PdfFontMetrics
	{
		private int[] _charWidthTable;

		internal SimpleFontMetrics(string name, double ascent, double descent, double leading, double capHeight, double xHeight, double stemV, double stemH, double averageWidth, double maxWidth, double[] boundingBox) : 
			base(name, ascent, descent, leading, capHeight, xHeight, stemV, stemH, averageWidth, maxWidth, boundingBox)
		{
			_charWidthTable = new int[256];
		}

		internal int[] CharWidthTable
		{
			get
			{
				return _charWidthTable;
			}
			set
			{
				_charWidthTable = value;
			}
		}

		/// <summary>
		/// Negative codes and codes past the end of the current table return 0; the table can be
		/// replaced through CharWidthTable with one of any length, and the bound follows it.
		/// </summary>
		internal override int GetCharWidth(int charCode)
		{
			int charWidth = 0;

			if (charCode >= 0)
			{
				if (charCode < _charWidthTable.Length)
				{
					charWidth = _charWidthTable[charCode];
				}
			}

			return charWidth;
		}
	}
}
