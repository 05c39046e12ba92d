/*
 * Sets up RM4SCC encoding on top of the postal barcode base class. Initialize runs the base setup,
 * then sets '(' and ')' as start and stop, allows digits and upper-case letters, and fills a
 * four-entry pattern per character together with a packed row and column value. GetCheckSumSymbols
 * adds up those packed rows and columns over the data, reduces each total mod 6 and looks the pair
 * up in checkValues to get the single check character.
 */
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
		/// <summary>
		/// A 6 by 6 grid laid out so that checkValues[r][c] is the character whose own packed value
		/// has row byte r and column byte c; for example '0' packs 0x0101 and sits at [1][1], and
		/// 'A' packs 0x0205 and sits at [2][5].
		/// </summary>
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
			// Called first so the fields set below replace the base defaults.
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
			symbolTable['0'] = new PostalBarcodeSymbol('0', 0x0101, new byte[] { 0, 0, 2, 2 }); //0 0
			symbolTable['1'] = new PostalBarcodeSymbol('1', 0x0102, new byte[] { 0, 6, 3, 2 }); //0 1
			symbolTable['2'] = new PostalBarcodeSymbol('2', 0x0103, new byte[] { 0, 6, 2, 3 }); //0 2
			symbolTable['3'] = new PostalBarcodeSymbol('3', 0x0104, new byte[] { 6, 0, 3, 2 }); //0 3
			symbolTable['4'] = new PostalBarcodeSymbol('4', 0x0105, new byte[] { 6, 0, 2, 3 }); //0 4
			symbolTable['5'] = new PostalBarcodeSymbol('5', 0x0100, new byte[] { 6, 6, 3, 3 }); //0 5
			symbolTable['6'] = new PostalBarcodeSymbol('6', 0x0201, new byte[] { 0, 3, 6, 2 }); //1 0
			symbolTable['7'] = new PostalBarcodeSymbol('7', 0x0202, new byte[] { 0, 2, 0, 2 }); //1 1
			symbolTable['8'] = new PostalBarcodeSymbol('8', 0x0203, new byte[] { 0, 2, 6, 3 }); //1 2
			symbolTable['9'] = new PostalBarcodeSymbol('9', 0x0204, new byte[] { 6, 3, 0, 2 }); //1 3
			symbolTable['A'] = new PostalBarcodeSymbol('A', 0x0205, new byte[] { 6, 3, 6, 3 }); //1 4
			symbolTable['B'] = new PostalBarcodeSymbol('B', 0x0200, new byte[] { 6, 2, 0, 3 }); //1 5
			symbolTable['C'] = new PostalBarcodeSymbol('C', 0x0301, new byte[] { 0, 3, 2, 6 }); //2 0
			symbolTable['D'] = new PostalBarcodeSymbol('D', 0x0302, new byte[] { 0, 2, 3, 6 }); //2 1
			symbolTable['E'] = new PostalBarcodeSymbol('E', 0x0303, new byte[] { 0, 2, 2, 0 }); //2 2
			symbolTable['F'] = new PostalBarcodeSymbol('F', 0x0304, new byte[] { 6, 3, 3, 6 }); //2 3
			symbolTable['G'] = new PostalBarcodeSymbol('G', 0x0305, new byte[] { 6, 3, 2, 0 }); //2 4
			symbolTable['H'] = new PostalBarcodeSymbol('H', 0x0300, new byte[] { 6, 2, 3, 0 }); //2 5
			symbolTable['I'] = new PostalBarcodeSymbol('I', 0x0401, new byte[] { 3, 0, 6, 2 }); //3 0
			symbolTable['J'] = new PostalBarcodeSymbol('J', 0x0402, new byte[] { 3, 6, 0, 2 }); //3 1
			symbolTable['K'] = new PostalBarcodeSymbol('K', 0x0403, new byte[] { 3, 6, 6, 3 }); //3 2
			symbolTable['L'] = new PostalBarcodeSymbol('L', 0x0404, new byte[] { 2, 0, 0, 2 }); //3 3
			symbolTable['M'] = new PostalBarcodeSymbol('M', 0x0405, new byte[] { 2, 0, 6, 3 }); //3 4
			symbolTable['N'] = new PostalBarcodeSymbol('N', 0x0400, new byte[] { 2, 6, 0, 3 }); //3 5
			symbolTable['O'] = new PostalBarcodeSymbol('O', 0x0501, new byte[] { 3, 0, 2, 6 }); //4 0
			symbolTable['P'] = new PostalBarcodeSymbol('P', 0x0502, new byte[] { 3, 6, 3, 6 }); //4 1
			symbolTable['Q'] = new PostalBarcodeSymbol('Q', 0x0503, new byte[] { 3, 6, 2, 0 }); //4 2
			symbolTable['R'] = new PostalBarcodeSymbol('R', 0x0504, new byte[] { 2, 0, 3, 6 }); //4 3
			symbolTable['S'] = new PostalBarcodeSymbol('S', 0x0505, new byte[] { 2, 0, 2, 0 }); //4 4
			symbolTable['T'] = new PostalBarcodeSymbol('T', 0x0500, new byte[] { 2, 6, 3, 0 }); //4 5
			symbolTable['U'] = new PostalBarcodeSymbol('U', 0x0001, new byte[] { 3, 3, 6, 6 }); //5 0
			symbolTable['V'] = new PostalBarcodeSymbol('V', 0x0002, new byte[] { 3, 2, 0, 6 }); //5 1
			symbolTable['W'] = new PostalBarcodeSymbol('W', 0x0003, new byte[] { 3, 2, 6, 0 }); //5 2
			symbolTable['X'] = new PostalBarcodeSymbol('X', 0x0004, new byte[] { 2, 3, 0, 6 }); //5 3
			symbolTable['Y'] = new PostalBarcodeSymbol('Y', 0x0005, new byte[] { 2, 3, 6, 0 }); //5 4
			symbolTable['Z'] = new PostalBarcodeSymbol('Z', 0x0000, new byte[] { 2, 2, 0, 0 }); //5 5

			// Start and stop carry value 0 and a single pattern entry; they are not part of the
			// data loop in GetCheckSumSymbols, so they never add to the check totals.
			symbolTable['('] = new PostalBarcodeSymbol('(', 0, new byte[] { 3 });
			symbolTable[')'] = new PostalBarcodeSymbol(')', 0, new byte[] { 2 });
		}

		protected internal override Char[] GetCheckSumSymbols()
		{
			if (enableCheckSum)
			{
				var chars = new Char[1];
				var row = 0;
				var column = 0;

				// Only the data characters are summed, and each must have an entry in symbolTable.
				// Another example: "B7" packs 0x0200 and 0x0202, giving row 4 and column 2, so the
				// check is checkValues[4][2] = 'J'.
				for (var i = 0; i < data.Length; i++)
				{
                    var ctx = (PostalBarcodeSymbol)symbolTable[data[i]];
					// For "1A" the rows add 1 + 1 = 2 and the columns 2 + 5 = 7, which gives 1
					// after mod 6, so the check is checkValues[2][1] = '6'.
					row += ctx.SymbolValue >> 8;
					// Masking with 0xff keeps only the low byte, the column part, while the shift
					// above keeps only the high byte, the row part.
					column += ctx.SymbolValue & 0xff; //2^8-1 = 0xff
				}

				// Each packed byte is 0 to 5 and the totals are non-negative, so mod 6 leaves an
				// index from 0 to 5 inside the grid.
				row %= 6;
				column %= 6;

				chars[0] = checkValues[row][column];
				return chars;
			}
			// With enableCheckSum false no check character is produced and null is returned.
			return null;
		}
	}
}
