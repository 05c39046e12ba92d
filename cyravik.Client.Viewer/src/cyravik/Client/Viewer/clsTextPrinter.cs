using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;

namespace cyravik.Client.Viewer
{
	/// <summary>
	/// Prints the lines of a text reader in one font, as many lines per page as fit between the margins.
	/// </summary>
	public class clsTextPrinter : PrintDocument
	{
		private TextReader _reader;
		private Font _font;

		public clsTextPrinter(TextReader reader, Font font)
		{
			_reader = reader;
			_font = font;
		}

		protected override void OnPrintPage(PrintPageEventArgs e)
		{
			base.OnPrintPage(e);

			float lineHeight = _font.GetHeight(e.Graphics);
			int linesPerPage = Math.Max(1, (int)(e.MarginBounds.Height / lineHeight));
			float y = e.MarginBounds.Top;
			int count = 0;
			string line = null;

			while (count < linesPerPage && (line = _reader.ReadLine()) != null)
			{
				e.Graphics.DrawString(line, _font, Brushes.Black, new RectangleF(e.MarginBounds.Left, y, e.MarginBounds.Width, lineHeight), StringFormat.GenericTypographic);
				y += lineHeight;
				count++;
			}

			// more pages while the reader still has lines
			e.HasMorePages = line != null && _reader.Peek() != -1;
		}
	}
}
