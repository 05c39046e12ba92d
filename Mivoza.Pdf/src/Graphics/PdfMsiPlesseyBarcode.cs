/*
 * Defines digit-only bar patterns with separate start and stop symbols and no gap between
 * characters, and computes a mod 11 check over the digits from right to left with weights cycling
 * 2 through 7.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	public class PdfMsiPlesseyBarcode : Pdf1DBarcode
	{
        public PdfMsiPlesseyBarcode()
		{
		}

		public PdfMsiPlesseyBarcode(string data)
			: base(data)
		{
		}

		protected override void Initialize()
        {
            startSymbol = '\xfe';
            stopSymbol = '\xff';
			enableCheckSum = true;
			allowedSymbols = "0123456789";
			intercharacterGapSize = 0.0;
            // Each digit pattern is four element pairs, each either 1,2 or 2,1, so every digit
            // occupies the same total width.
            symbolTable['0'] = new BarcodeSymbol('0', 0, new byte[] { 1, 2, 1, 2, 1, 2, 1, 2 });
            symbolTable['1'] = new BarcodeSymbol('1', 1, new byte[] { 1, 2, 1, 2, 1, 2, 2, 1 });
            symbolTable['2'] = new BarcodeSymbol('2', 2, new byte[] { 1, 2, 1, 2, 2, 1, 1, 2 });
            symbolTable['3'] = new BarcodeSymbol('3', 3, new byte[] { 1, 2, 1, 2, 2, 1, 2, 1 });
            symbolTable['4'] = new BarcodeSymbol('4', 4, new byte[] { 1, 2, 2, 1, 1, 2, 1, 2 });
            symbolTable['5'] = new BarcodeSymbol('5', 5, new byte[] { 1, 2, 2, 1, 1, 2, 2, 1 });
            symbolTable['6'] = new BarcodeSymbol('6', 6, new byte[] { 1, 2, 2, 1, 2, 1, 1, 2 });
            symbolTable['7'] = new BarcodeSymbol('7', 7, new byte[] { 1, 2, 2, 1, 2, 1, 2, 1 });
            symbolTable['8'] = new BarcodeSymbol('8', 8, new byte[] { 2, 1, 1, 2, 1, 2, 1, 2 });
            symbolTable['9'] = new BarcodeSymbol('9', 9, new byte[] { 2, 1, 1, 2, 1, 2, 2, 1 });
            symbolTable['\xfe'] = new BarcodeSymbol('\xfe', 0, new byte[] { 2, 1 });
            symbolTable['\xff'] = new BarcodeSymbol('\xff', 0, new byte[] { 1, 2, 1 });
		}

		protected internal override Char[] GetCheckSumSymbols()
		{
			if (enableCheckSum)
			{
				var symbols = new Char[1];
				var sum = 0;
				var set = 2;
				// For data "12": 2×2 + 1×3 = 7, remainder 7, check 11 − 7 = 4.
				for (var i = data.Length - 1; i >= 0; i--)
				{
					var value = data[i] - '0';
					sum += value * set;
					set++;
					// After weight 7 the cycle restarts at 2, so the seventh digit from the right
					// is weighted 2 again.
					if (set > 7)
					{
						set = 2;
					}
				}

				// Remainder 0 yields check '0' instead of 11.
				if (sum % 11 == 0)
				{
					symbols[0] = '0';
				}
				else if (sum % 11 == 1)
				{
					// Remainder 1 gives 11 - 1 = 10, which is written as the two digits '1' and '0'.
					symbols = new Char[] { '1', '0' };
				}
				else
				{
					symbols[0] = (Char)('0' + (11 - sum % 11));
				}
				return symbols;
			}
			// With the checksum disabled no check symbols are returned.
			return null;
		}
	}
}
