/*
 * Builds a Code128C-based symbol for 17 digits with fixed prefix 00, a mod 10 check digit, a
 * function-1 marker ahead of the prefix and text shown as (00) followed by the digits and check.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Mivoza.Pdf.Graphics
{
	public class PdfSscc18Barcode : PdfCode128CBarcode
	{
		public PdfSscc18Barcode()
		{
		}

		public PdfSscc18Barcode(string data)
			: base(data)
		{
		}

		protected override void Initialize()
		{
			base.Initialize();
			allowedSymbols = "0123456789";
			requiredLength = new[] { 17 };
			showCheckSum = true;
		    enableCheckSum = true;
		}

		protected internal override Char[] GetCheckSumSymbols()
		{
			if (enableCheckSum)
			{
				var chars = new Char[1];
				var sum = 0;
				// Weights alternate 3 and 1 from the rightmost digit; if the last digit is 5 and
				// all others are 0, the sum is 15 and the check is 5.
				var set = true; //odd
				for (var i = data.Length - 1; i >= 0; i--)
				{
					var setValue = set ? 3 : 1;
					var value = data[i] - '0';
					sum += value*setValue;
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
			return '(' + "00" + ')' + data + checkSum;
		}

		protected override string GetBarcodeSymbols()
		{
            // Start and stop are left out when unset or when showStartStopCharacters is false.
            var start = (startSymbol == default(Char) || !showStartStopCharacters) ? "" : new string(startSymbol, 1);
            var stop = (stopSymbol == default(Char) || !showStartStopCharacters) ? "" : new string(stopSymbol, 1);
            var ucc = new string('\xf0', 1); // Encode Unique Code Character indicates UCC/EAN 128 (function 1) symbol
            // No null check here, so enableCheckSum must stay true or GetCheckSumSymbols returns
            // null.
            var checkSum = new string(GetCheckSumSymbols()[0], 1);
            var allSymbols = start + ucc + "00" + data + checkSum + stop;
            return allSymbols;
		}
	}
}
