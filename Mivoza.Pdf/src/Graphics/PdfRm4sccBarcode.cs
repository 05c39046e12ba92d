using System;
using System.Diagnostics.CodeAnalysis;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// RM4SCC: digits and upper-case letters, each value holding a row and column index, with a
	/// table-lookup check symbol.
	/// </summary>
	public class PdfRm4sccBarcode : PdfPostalBarcode
	{
		private Char[][] checkValues;

        public PdfRm4sccBarcode()
		{
		}

		public PdfRm4sccBarcode(string data)
			: base(data)
		{
		}

		protected override void Initialize()
		{
			base.Initialize();

			startSymbol = '(';
			stopSymbol = ')';
			enableCheckSum = true;
            allowedSymbols = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

			// Row and column totals mod 6 pick the check character here; row 0, column 0 gives
			// 'Z'.
			checkValues = new[]
			{
				new[] {'Z', 'U', 'V', 'W', 'X', 'Y'},
				new[] {'5', '0', '1', '2', '3', '4'},
				new[] {'B', '6', '7', '8', '9', 'A'},
				new[] {'H', 'C', 'D', 'E', 'F', 'G'},
				new[] {'N', 'I', 'J', 'K', 'L', 'M'},
				new[] {'T', 'O', 'P', 'Q', 'R', 'S'},
			};

			// High byte is the row value and low byte the column value, each 0 to 5; the trailing
			// comment lists the table position.
			previousPropStore['0'] = new PostalBarcodeSymbol('0', 0x0101, new byte[] { 0, 0, 2, 2 }); //0 0
			previousPropStore['1'] = new PostalBarcodeSymbol('1', 0x0102, new byte[] { 0, 6, 3, 2 }); //0 1
			previousPropStore['2'] = new PostalBarcodeSymbol('2', 0x0103, new byte[] { 0, 6, 2, 3 }); //0 2
			previousPropStore['3'] = new PostalBarcodeSymbol('3', 0x0104, new byte[] { 6, 0, 3, 2 }); //0 3
			previousPropStore['4'] = new PostalBarcodeSymbol('4', 0x0105, new byte[] { 6, 0, 2, 3 }); //0 4
			previousPropStore['5'] = new PostalBarcodeSymbol('5', 0x0100, new byte[] { 6, 6, 3, 3 }); //0 5
			previousPropStore['6'] = new PostalBarcodeSymbol('6', 0x0201, new byte[] { 0, 3, 6, 2 }); //1 0
			previousPropStore['7'] = new PostalBarcodeSymbol('7', 0x0202, new byte[] { 0, 2, 0, 2 }); //1 1
			previousPropStore['8'] = new PostalBarcodeSymbol('8', 0x0203, new byte[] { 0, 2, 6, 3 }); //1 2
			previousPropStore['9'] = new PostalBarcodeSymbol('9', 0x0204, new byte[] { 6, 3, 0, 2 }); //1 3
			previousPropStore['A'] = new PostalBarcodeSymbol('A', 0x0205, new byte[] { 6, 3, 6, 3 }); //1 4
			previousPropStore['B'] = new PostalBarcodeSymbol('B', 0x0200, new byte[] { 6, 2, 0, 3 }); //1 5
			previousPropStore['C'] = new PostalBarcodeSymbol('C', 0x0301, new byte[] { 0, 3, 2, 6 }); //2 0
			previousPropStore['D'] = new PostalBarcodeSymbol('D', 0x0302, new byte[] { 0, 2, 3, 6 }); //2 1
			previousPropStore['E'] = new PostalBarcodeSymbol('E', 0x0303, new byte[] { 0, 2, 2, 0 }); //2 2
			previousPropStore['F'] = new PostalBarcodeSymbol('F', 0x0304, new byte[] { 6, 3, 3, 6 }); //2 3
			previousPropStore['G'] = new PostalBarcodeSymbol('G', 0x0305, new byte[] { 6, 3, 2, 0 }); //2 4
			previousPropStore['H'] = new PostalBarcodeSymbol('H', 0x0300, new byte[] { 6, 2, 3, 0 }); //2 5
			previousPropStore['I'] = new PostalBarcodeSymbol('I', 0x0401, new byte[] { 3, 0, 6, 2 }); //3 0
			previousPropStore['J'] = new PostalBarcodeSymbol('J', 0x0402, new byte[] { 3, 6, 0, 2 }); //3 1
			previousPropStore['K'] = new PostalBarcodeSymbol('K', 0x0403, new byte[] { 3, 6, 6, 3 }); //3 2
			previousPropStore['L'] = new PostalBarcodeSymbol('L', 0x0404, new byte[] { 2, 0, 0, 2 }); //3 3
			previousPropStore['M'] = new PostalBarcodeSymbol('M', 0x0405, new byte[] { 2, 0, 6, 3 }); //3 4
			previousPropStore['N'] = new PostalBarcodeSymbol('N', 0x0400, new byte[] { 2, 6, 0, 3 }); //3 5
			previousPropStore['O'] = new PostalBarcodeSymbol('O', 0x0501, new byte[] { 3, 0, 2, 6 }); //4 0
			previousPropStore['P'] = new PostalBarcodeSymbol('P', 0x0502, new byte[] { 3, 6, 3, 6 }); //4 1
			previousPropStore['Q'] = new PostalBarcodeSymbol('Q', 0x0503, new byte[] { 3, 6, 2, 0 }); //4 2
			previousPropStore['R'] = new PostalBarcodeSymbol('R', 0x0504, new byte[] { 2, 0, 3, 6 }); //4 3
			previousPropStore['S'] = new PostalBarcodeSymbol('S', 0x0505, new byte[] { 2, 0, 2, 0 }); //4 4
			previousPropStore['T'] = new PostalBarcodeSymbol('T', 0x0500, new byte[] { 2, 6, 3, 0 }); //4 5
			previousPropStore['U'] = new PostalBarcodeSymbol('U', 0x0001, new byte[] { 3, 3, 6, 6 }); //5 0
			previousPropStore['V'] = new PostalBarcodeSymbol('V', 0x0002, new byte[] { 3, 2, 0, 6 }); //5 1
			previousPropStore['W'] = new PostalBarcodeSymbol('W', 0x0003, new byte[] { 3, 2, 6, 0 }); //5 2
			previousPropStore['X'] = new PostalBarcodeSymbol('X', 0x0004, new byte[] { 2, 3, 0, 6 }); //5 3
			previousPropStore['Y'] = new PostalBarcodeSymbol('Y', 0x0005, new byte[] { 2, 3, 6, 0 }); //5 4
			previousPropStore['Z'] = new PostalBarcodeSymbol('Z', 0x0000, new byte[] { 2, 2, 0, 0 }); //5 5

			previousPropStore['('] = new PostalBarcodeSymbol('(', 0, new byte[] { 3 });
			previousPropStore[')'] = new PostalBarcodeSymbol(')', 0, new byte[] { 2 });
		}

		protected internal override Char[] GetCheckSumSymbols()
		{
			if (enableCheckSum)
			{
				var chars = new Char[1];
				var row = 0;
				var column = 0;

				for (var i = 0; i < data.Length; i++)
				{
                    var ctx = (PostalBarcodeSymbol)previousPropStore[data[i]];
					// For "1A" the rows add 1 + 1 = 2 and the columns 2 + 5 = 7, which gives 1
					// after mod 6, so the check is checkValues[2][1] = '6'.
					row += ctx.SymbolValue >> 8;
					column += ctx.SymbolValue & 0xff; //2^8-1 = 0xff
				}

				row %= 6;
				column %= 6;

				chars[0] = checkValues[row][column];
				return chars;
			}
			return null;
		}
	}
}
