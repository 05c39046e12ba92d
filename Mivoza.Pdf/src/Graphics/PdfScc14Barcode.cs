/*
 * Builds a Code128C-based symbol for 13 digits with fixed prefix 01, a mod 10 check digit, a
 * function-1 marker ahead of the prefix and text shown as (01) followed by the digits and check.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Mivoza.Pdf.Graphics
{
	public class PdfScc14Barcode : PdfCode128CBarcode
	{
		public PdfScc14Barcode()
		{
		}

		public PdfScc14Barcode(string data)
			: base(data)
		{
		}

		protected override void Initialize()
		{
			base.Initialize();
			allowedSymbols = "0123456789";
			requiredLength = new[] { 13 };
			showCheckSum = true;
			enableCheckSum = true;
		}

		protected internal override Char[] GetCheckSumSymbols()
		{
			if (enableCheckSum)
			{
				var chars = new Char[1];
				var sum = 0;
				var set = true; //odd
				// Weights alternate 3 and 1 starting at the rightmost digit; 13 digits ending in
				// 12 with zeros elsewhere give 2×3 + 1×1 = 7 and check 3.
				for (var i = data.Length - 1; i >= 0; i--)
				{
					var setValue = set ? 3 : 1;
					var value = data[i] - '0';
					sum += value * setValue;
					set = !set;
				}
				if (sum % 10 == 0)
				{
					chars[0] = '0';
				}
				else
				{
					chars[0] = (Char) ('0' + (10 - sum%10));
				}
				return chars;
			}
			return null;
		}

		protected override string GetBarcodeText()
		{
		    var checkSum = "";
			if (showCheckSum)
			{
				var charArray = GetCheckSumSymbols();
				if (charArray != null)
				{
					checkSum = new string(charArray[0], 1);
				}
			}
			return '(' + "01" + ')' + data + checkSum;
		}

		protected override string GetBarcodeSymbols()
		{
			var start = (startSymbol == default(Char) || !showStartStopCharacters) ? "" : new string(startSymbol, 1);
			var stop = (stopSymbol == default(Char) || !showStartStopCharacters) ? "" : new string(stopSymbol, 1);
			var ucc = new string('\xf0',1); // Encode Unique Code Character indicates UCC/EAN 128 (function 1) symbol
			// Indexes the result without a null check, so this relies on enableCheckSum staying
			// true; the check covers the data digits only, not the 01 prefix.
			var checkSum = new string(GetCheckSumSymbols()[0], 1);
			var allSymbols = start + ucc + "01" + data + checkSum + stop;
			return allSymbols;
		}
	}
}
