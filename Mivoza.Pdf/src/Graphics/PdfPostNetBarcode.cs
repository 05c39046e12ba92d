/*
 * Sets up POSTNET encoding on top of the postal barcode base class. Initialize runs the base setup
 * and then overrides it with '*' guard symbols, a digit-only alphabet, the accepted data lengths
 * and a five-element pattern for each digit. GetCheckSumSymbols later reads the data field and
 * returns one extra digit that brings the digit total to a multiple of 10.
 */
using System;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// POSTNET: 5, 9 or 11 digits plus a check digit, framed by '*' guard bars.
	/// </summary>
	public class PdfPostNetBarcode : PdfPostalBarcode
	{
		public PdfPostNetBarcode()
		{
		}
		public PdfPostNetBarcode(string data)
			: base(data)
		{
		}

		protected override void Initialize()
		{
			// Runs first so the assignments below replace whatever the base setup put in these
			// same fields.
			base.Initialize();
			startSymbol = stopSymbol = (Char)42;
			enableCheckSum = true;
			allowedSymbols = "0123456789";
			// The leading zeros are only formatting; the accepted lengths are 5, 9 and 11.
			requiredLength = new[] {05, 09, 11};

			// Every digit pattern holds exactly two 2s among its five entries.
			symbolTable['0'] = new PostalBarcodeSymbol('0', 0, new byte[] { 2, 2, 1, 1, 1 });
			symbolTable['1'] = new PostalBarcodeSymbol('1', 1, new byte[] { 1, 1, 1, 2, 2 });
			symbolTable['2'] = new PostalBarcodeSymbol('2', 2, new byte[] { 1, 1, 2, 1, 2 });
			symbolTable['3'] = new PostalBarcodeSymbol('3', 3, new byte[] { 1, 1, 2, 2, 1 });
			symbolTable['4'] = new PostalBarcodeSymbol('4', 4, new byte[] { 1, 2, 1, 1, 2 });
			symbolTable['5'] = new PostalBarcodeSymbol('5', 5, new byte[] { 1, 2, 1, 2, 1 });
			symbolTable['6'] = new PostalBarcodeSymbol('6', 6, new byte[] { 1, 2, 2, 1, 1 });
			symbolTable['7'] = new PostalBarcodeSymbol('7', 7, new byte[] { 2, 1, 1, 1, 2 });
			symbolTable['8'] = new PostalBarcodeSymbol('8', 8, new byte[] { 2, 1, 1, 2, 1 });
			symbolTable['9'] = new PostalBarcodeSymbol('9', 9, new byte[] { 2, 1, 2, 1, 1 });
			symbolTable['*'] = new PostalBarcodeSymbol('*', 0, new byte[] {2}); //start, stop symbol
		}

		protected internal override Char[] GetCheckSumSymbols()
		{
			if (enableCheckSum)
			{
				var chars = new Char[1];
				var sum = 0;
				for (var i = data.Length - 1; i >= 0; i--)
				{
					var charValue = data[i] - '0';
					sum += charValue;
				}
				// A total already divisible by 10 gives 0, since 10 - 0 would not be a single
				// digit.
				if (sum%10 == 0)
				{
					chars[0] = '0';
				}
				else
				{
					// For 12345 the sum is 15, so the check is 10 - 5 = 5.
					chars[0] = (Char) ('0' + (10 - sum%10));
				}
				return chars;
			}
			return null;
		}
	}
}
