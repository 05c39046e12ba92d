/*
 * Keeps the RM4SCC base's encoding but, after the base setup, clears the start and stop symbols to
 * Char.MinValue and supplies no checksum symbols.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Mivoza.Pdf.Graphics
{
	public class PdfKixBarcode : PdfRm4sccBarcode
	{
        public PdfKixBarcode()
		{
		}

		public PdfKixBarcode(string data)
			: base(data)
		{
		}

		protected override void Initialize()
		{
			base.Initialize();

			startSymbol = Char.MinValue;
			stopSymbol = Char.MinValue;
		}

		protected internal override Char[] GetCheckSumSymbols()
		{
			return null;
		}
	}
}
