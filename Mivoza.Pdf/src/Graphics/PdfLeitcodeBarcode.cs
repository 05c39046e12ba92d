/*
 * Restricts the Code25 interleaved base to 13-digit data and shows a one-digit check, weighted
 * alternately 4 and 9 by position, in text regrouped with dots and spaces.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Mivoza.Pdf.Graphics
{
	public class PdfLeitcodeBarcode : PdfCode25InterleavedBarcode
	{
        public PdfLeitcodeBarcode()
		{
		}

		public PdfLeitcodeBarcode(string data)
			: base(data)
		{
		}

		protected override void Initialize()
		{
			base.Initialize();

			requiredLength = new[] { 13 };
			showCheckSum = true;
		}

		protected internal override Char[] GetCheckSumSymbols()
		{
			var symbols = new Char[1];
			var checksum = 0;
			var weightingFactors = new[] {4, 9};
			for (var i = 0; i < data.Length; i++)
			{
				checksum += (data[i] - '0') * weightingFactors[i%2];
			}
			checksum %= 10;
			// The outer % 10 turns remainder 0 into check 0; for example a weighted sum of 123
			// leaves 3 and gives check 7.
			checksum = (10 - checksum) % 10;
			symbols[0] = (Char)('0' + checksum);
			return symbols;
		}

		protected override string GetBarcodeText()
		{
			var text = base.GetBarcodeText();

            text = text.Substring(0, 5) + '.' + text.Substring(5, 3) + ' ' + text.Substring(8, 3) + '.' + text.Substring(11, 2) + ' ' + text.Substring(13, 1);

			return text;
		}
    }
}
