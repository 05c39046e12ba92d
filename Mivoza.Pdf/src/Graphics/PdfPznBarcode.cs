/*
 * Adapts the Code39 base to six-digit data with a shown mod 11 check symbol, labels the text
 * "PZN-" and inserts '-' after the first character of the base symbol sequence.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Mivoza.Pdf.Graphics
{
	public class PdfPznBarcode : PdfCode39Barcode
	{
        public PdfPznBarcode()
		{
		}

        public PdfPznBarcode(string data)
		{
			Data = data;
		}

		protected override void Initialize()
		{
			base.Initialize();
			allowedSymbols = "0123456789";
			requiredLength = new[] { 06 };
            showCheckSum = true;
		}

		protected internal override Char[] GetCheckSumSymbols()
		{
			var sum = 0;
			var factor = 2;
			// Weights start at 2 and rise by one per encoded character, so six characters get
			// weights 2 through 7.
			var value = GetDataToEncode(data);
			for (var i = 0; i < value.Length; i++)
			{
                var ctx = symbolTable[value[i]];
				sum += ctx.SymbolValue*factor;
				factor++;
			}
			sum %= 11;
			// Remainder 10 has no check symbol; null is also returned when GetSymbolByValue yields
			// the default char.
			if (sum != 10)
			{
				var charSymbol = GetSymbolByValue(sum);
				if (charSymbol != default(Char))
				{
					return new[] {charSymbol};
				}
			}
			return null;
		}

		protected override string GetBarcodeSymbols()
		{
			var symbols = base.GetBarcodeSymbols();
			return symbols.Insert(1, "-");
		}

		protected override string GetBarcodeText()
		{
			Char check = default(Char);
			if (showCheckSum)
			{
				var symbols = GetCheckSumSymbols();
				if (symbols != null)
				{
					check = symbols[0];
				}
			}
			var result = "PZN" + '-' + data;
			if (check != default(Char))
			{
				result += check;
			}
			return result;
		}
	}
}
