/*
 * Encodes numeric data as an Interleaved 2 of 5 barcode by giving the shared Code25 machinery its
 * own symbol table and by turning each pair of digits into a single symbol. Initialize fills
 * symbolTable with one entry for each value from 0 to 99, keyed by the char whose code equals that
 * value, and adds separate start and stop entries. GetBarcodeSymbols builds the final string in
 * this order: optional start symbol, then the encoded data with its checksum, then optional stop
 * symbol. GetDataToEncode does the pairing. It pads odd-length input with a leading "0", parses
 * each two-digit slice to a number and appends the char with that code, so the chars it produces
 * are exactly the symbolTable keys.
 */
using System.Linq;
using System.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the Barcode for the Code25 Interleaved.
	/// </summary>
	public class PdfCode25InterleavedBarcode : PdfCode25Barcode
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfCode25InterleavedBarcode"/> class.
		/// </summary>
		public PdfCode25InterleavedBarcode()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfCode25InterleavedBarcode"/> class.
		/// </summary>
		/// <param name="data">The data.</param>
		public PdfCode25InterleavedBarcode(string data) : base(data)
		{ }

		/// <summary>
		/// Overridden. Initialized the Interleaved 2 of 5 object.
		/// </summary>
		protected override void Initialize()
		{
			// Symbols are looked up by char, so the start and stop chars set here must match the
			// two keys added at the end of the table. allowedSymbols holds only digits, but the
			// keys actually looked up are the paired chars 0 to 99, so the chars allowed in the
			// input differ from the chars that index the table.
			startSymbol = 'þ';
			stopSymbol = 'ÿ';
			allowedSymbols = "0123456789";
			intercharacterGapSize = 0;
			wideToNarrowRatio = 3;

			// The keys from '\0' up to 'c' are the chars with codes 0 through 99, and each entry's
			// value equals its code. Every value from 0 to 99 is present, so any slice of two
			// digits made by GetDataToEncode finds an entry. For example, the slice "65" becomes
			// 'A' and selects the 'A' entry. Each of these entries has a pattern of ten elements,
			// each element being 1 or 2.
			symbolTable['\0'] = new BarcodeSymbol('\0', 0, new byte[0x0A] { 1, 1, 1, 1, 2, 2, 2, 2, 1, 1 });
			symbolTable['\u0001'] = new BarcodeSymbol('\u0001', 1, new byte[0x0A] { 1, 2, 1, 1, 2, 1, 2, 1, 1, 2 });
			symbolTable['\u0002'] = new BarcodeSymbol('\u0002', 2, new byte[0x0A] { 1, 1, 1, 2, 2, 1, 2, 1, 1, 2 });
			symbolTable['\u0003'] = new BarcodeSymbol('\u0003', 3, new byte[0x0A] { 1, 2, 1, 2, 2, 1, 2, 1, 1, 1 });
			symbolTable['\u0004'] = new BarcodeSymbol('\u0004', 4, new byte[0x0A] { 1, 1, 1, 1, 2, 2, 2, 1, 1, 2 });
			symbolTable['\u0005'] = new BarcodeSymbol('\u0005', 5, new byte[0x0A] { 1, 2, 1, 1, 2, 2, 2, 1, 1, 1 });
			symbolTable['\u0006'] = new BarcodeSymbol('\u0006', 6, new byte[0x0A] { 1, 1, 1, 2, 2, 2, 2, 1, 1, 1 });
			symbolTable['\u0007'] = new BarcodeSymbol('\u0007', 7, new byte[0x0A] { 1, 1, 1, 1, 2, 1, 2, 2, 1, 2 });
			symbolTable['\u0008'] = new BarcodeSymbol('\u0008', 8, new byte[0x0A] { 1, 2, 1, 1, 2, 1, 2, 2, 1, 1 });
			symbolTable['\t'] = new BarcodeSymbol('\t', 9, new byte[0x0A] { 1, 1, 1, 2, 2, 1, 2, 2, 1, 1 });
			symbolTable['\n'] = new BarcodeSymbol('\n', 10, new byte[0x0A] { 2, 1, 1, 1, 1, 2, 1, 2, 2, 1 });
			symbolTable['\u000B'] = new BarcodeSymbol('\u000B', 11, new byte[0x0A] { 2, 2, 1, 1, 1, 1, 1, 1, 2, 2 });
			symbolTable['\u000C'] = new BarcodeSymbol('\u000C', 12, new byte[0x0A] { 2, 1, 1, 2, 1, 1, 1, 1, 2, 2 });
			symbolTable['\r'] = new BarcodeSymbol('\r', 13, new byte[0x0A] { 2, 2, 1, 2, 1, 1, 1, 1, 2, 1 });
			symbolTable['\u000E'] = new BarcodeSymbol('\u000E', 14, new byte[0x0A] { 2, 1, 1, 1, 1, 2, 1, 1, 2, 2 });
			symbolTable['\u000F'] = new BarcodeSymbol('\u000F', 15, new byte[0x0A] { 2, 2, 1, 1, 1, 2, 1, 1, 2, 1 });
			symbolTable['\u0010'] = new BarcodeSymbol('\u0010', 16, new byte[0x0A] { 2, 1, 1, 2, 1, 2, 1, 1, 2, 1 });
			symbolTable['\u0011'] = new BarcodeSymbol('\u0011', 17, new byte[0x0A] { 2, 1, 1, 1, 1, 1, 1, 2, 2, 2 });
			symbolTable['\u0012'] = new BarcodeSymbol('\u0012', 18, new byte[0x0A] { 2, 2, 1, 1, 1, 1, 1, 2, 2, 1 });
			symbolTable['\u0013'] = new BarcodeSymbol('\u0013', 19, new byte[0x0A] { 2, 1, 1, 2, 1, 1, 1, 2, 2, 1 });
			symbolTable['\u0014'] = new BarcodeSymbol('\u0014', 20, new byte[0x0A] { 1, 1, 2, 1, 1, 2, 1, 2, 2, 1 });
			symbolTable['\u0015'] = new BarcodeSymbol('\u0015', 21, new byte[0x0A] { 1, 2, 2, 1, 1, 1, 1, 1, 2, 2 });
			symbolTable['\u0016'] = new BarcodeSymbol('\u0016', 22, new byte[0x0A] { 1, 1, 2, 2, 1, 1, 1, 1, 2, 2 });
			symbolTable['\u0017'] = new BarcodeSymbol('\u0017', 23, new byte[0x0A] { 1, 2, 2, 2, 1, 1, 1, 1, 2, 1 });
			symbolTable['\u0018'] = new BarcodeSymbol('\u0018', 24, new byte[0x0A] { 1, 1, 2, 1, 1, 2, 1, 1, 2, 2 });
			symbolTable['\u0019'] = new BarcodeSymbol('\u0019', 25, new byte[0x0A] { 1, 2, 2, 1, 1, 2, 1, 1, 2, 1 });
			symbolTable['\u001A'] = new BarcodeSymbol('\u001A', 26, new byte[0x0A] { 1, 1, 2, 2, 1, 2, 1, 1, 2, 1 });
			symbolTable['\u001B'] = new BarcodeSymbol('\u001B', 27, new byte[0x0A] { 1, 1, 2, 1, 1, 1, 1, 2, 2, 2 });
			symbolTable['\u001C'] = new BarcodeSymbol('\u001C', 28, new byte[0x0A] { 1, 2, 2, 1, 1, 1, 1, 2, 2, 1 });
			symbolTable['\u001D'] = new BarcodeSymbol('\u001D', 29, new byte[0x0A] { 1, 1, 2, 2, 1, 1, 1, 2, 2, 1 });
			symbolTable['\u001E'] = new BarcodeSymbol('\u001E', 30, new byte[0x0A] { 2, 1, 2, 1, 1, 2, 1, 2, 1, 1 });
			symbolTable['\u001F'] = new BarcodeSymbol('\u001F', 31, new byte[0x0A] { 2, 2, 2, 1, 1, 1, 1, 1, 1, 2 });
			symbolTable[' '] = new BarcodeSymbol(' ', 32, new byte[0x0A] { 2, 1, 2, 2, 1, 1, 1, 1, 1, 2 });
			symbolTable['!'] = new BarcodeSymbol('!', 33, new byte[0x0A] { 2, 2, 2, 2, 1, 1, 1, 1, 1, 1 });
			symbolTable['\"'] = new BarcodeSymbol('\"', 34, new byte[0x0A] { 2, 1, 2, 1, 1, 2, 1, 1, 1, 2 });
			symbolTable['#'] = new BarcodeSymbol('#', 35, new byte[0x0A] { 2, 2, 2, 1, 1, 2, 1, 1, 1, 1 });
			symbolTable['$'] = new BarcodeSymbol('$', 36, new byte[0x0A] { 2, 1, 2, 2, 1, 2, 1, 1, 1, 1 });
			symbolTable['%'] = new BarcodeSymbol('%', 37, new byte[0x0A] { 2, 1, 2, 1, 1, 1, 1, 2, 1, 2 });
			symbolTable['&'] = new BarcodeSymbol('&', 38, new byte[0x0A] { 2, 2, 2, 1, 1, 1, 1, 2, 1, 1 });
			symbolTable['\''] = new BarcodeSymbol('\'', 39, new byte[0x0A] { 2, 1, 2, 2, 1, 1, 1, 2, 1, 1 });
			symbolTable['('] = new BarcodeSymbol('(', 40, new byte[0x0A] { 1, 1, 1, 1, 2, 2, 1, 2, 2, 1 });
			symbolTable[')'] = new BarcodeSymbol(')', 41, new byte[0x0A] { 1, 2, 1, 1, 2, 1, 1, 1, 2, 2 });
			symbolTable['*'] = new BarcodeSymbol('*', 42, new byte[0x0A] { 1, 1, 1, 2, 2, 1, 1, 1, 2, 2 });
			symbolTable['+'] = new BarcodeSymbol('+', 43, new byte[0x0A] { 1, 2, 1, 2, 2, 1, 1, 1, 2, 1 });
			symbolTable[','] = new BarcodeSymbol(',', 44, new byte[0x0A] { 1, 1, 1, 1, 2, 2, 1, 1, 2, 2 });
			symbolTable['-'] = new BarcodeSymbol('-', 45, new byte[0x0A] { 1, 2, 1, 1, 2, 2, 1, 1, 2, 1 });
			symbolTable['.'] = new BarcodeSymbol('.', 46, new byte[0x0A] { 1, 1, 1, 2, 2, 2, 1, 1, 2, 1 });
			symbolTable['/'] = new BarcodeSymbol('/', 47, new byte[0x0A] { 1, 1, 1, 1, 2, 1, 1, 2, 2, 2 });
			symbolTable['0'] = new BarcodeSymbol('0', 48, new byte[0x0A] { 1, 2, 1, 1, 2, 1, 1, 2, 2, 1 });
			symbolTable['1'] = new BarcodeSymbol('1', 49, new byte[0x0A] { 1, 1, 1, 2, 2, 1, 1, 2, 2, 1 });
			symbolTable['2'] = new BarcodeSymbol('2', 50, new byte[0x0A] { 2, 1, 1, 1, 2, 2, 1, 2, 1, 1 });
			symbolTable['3'] = new BarcodeSymbol('3', 51, new byte[0x0A] { 2, 2, 1, 1, 2, 1, 1, 1, 1, 2 });
			symbolTable['4'] = new BarcodeSymbol('4', 52, new byte[0x0A] { 2, 1, 1, 2, 2, 1, 1, 1, 1, 2 });
			symbolTable['5'] = new BarcodeSymbol('5', 53, new byte[0x0A] { 2, 2, 1, 2, 2, 1, 1, 1, 1, 1 });
			symbolTable['6'] = new BarcodeSymbol('6', 54, new byte[0x0A] { 2, 1, 1, 1, 2, 2, 1, 1, 1, 2 });
			symbolTable['7'] = new BarcodeSymbol('7', 55, new byte[0x0A] { 2, 2, 1, 1, 2, 2, 1, 1, 1, 1 });
			symbolTable['8'] = new BarcodeSymbol('8', 56, new byte[0x0A] { 2, 1, 1, 2, 2, 2, 1, 1, 1, 1 });
			symbolTable['9'] = new BarcodeSymbol('9', 57, new byte[0x0A] { 2, 1, 1, 1, 2, 1, 1, 2, 1, 2 });
			symbolTable[':'] = new BarcodeSymbol(':', 58, new byte[0x0A] { 2, 2, 1, 1, 2, 1, 1, 2, 1, 1 });
			symbolTable[';'] = new BarcodeSymbol(';', 59, new byte[0x0A] { 2, 1, 1, 2, 2, 1, 1, 2, 1, 1 });
			symbolTable['<'] = new BarcodeSymbol('<', 60, new byte[0x0A] { 1, 1, 2, 1, 2, 2, 1, 2, 1, 1 });
			symbolTable['='] = new BarcodeSymbol('=', 61, new byte[0x0A] { 1, 2, 2, 1, 2, 1, 1, 1, 1, 2 });
			symbolTable['>'] = new BarcodeSymbol('>', 62, new byte[0x0A] { 1, 1, 2, 2, 2, 1, 1, 1, 1, 2 });
			symbolTable['?'] = new BarcodeSymbol('?', 63, new byte[0x0A] { 1, 2, 2, 2, 2, 1, 1, 1, 1, 1 });
			symbolTable['@'] = new BarcodeSymbol('@', 64, new byte[0x0A] { 1, 1, 2, 1, 2, 2, 1, 1, 1, 2 });
			symbolTable['A'] = new BarcodeSymbol('A', 65, new byte[0x0A] { 1, 2, 2, 1, 2, 2, 1, 1, 1, 1 });
			symbolTable['B'] = new BarcodeSymbol('B', 66, new byte[0x0A] { 1, 1, 2, 2, 2, 2, 1, 1, 1, 1 });
			symbolTable['C'] = new BarcodeSymbol('C', 67, new byte[0x0A] { 1, 1, 2, 1, 2, 1, 1, 2, 1, 2 });
			symbolTable['D'] = new BarcodeSymbol('D', 68, new byte[0x0A] { 1, 2, 2, 1, 2, 1, 1, 2, 1, 1 });
			symbolTable['E'] = new BarcodeSymbol('E', 69, new byte[0x0A] { 1, 1, 2, 2, 2, 1, 1, 2, 1, 1 });
			symbolTable['F'] = new BarcodeSymbol('F', 70, new byte[0x0A] { 1, 1, 1, 1, 1, 2, 2, 2, 2, 1 });
			symbolTable['G'] = new BarcodeSymbol('G', 71, new byte[0x0A] { 1, 2, 1, 1, 1, 1, 2, 1, 2, 2 });
			symbolTable['H'] = new BarcodeSymbol('H', 72, new byte[0x0A] { 1, 1, 1, 2, 1, 1, 2, 1, 2, 2 });
			symbolTable['I'] = new BarcodeSymbol('I', 73, new byte[0x0A] { 1, 2, 1, 2, 1, 1, 2, 1, 2, 1 });
			symbolTable['J'] = new BarcodeSymbol('J', 74, new byte[0x0A] { 1, 1, 1, 1, 1, 2, 2, 1, 2, 2 });
			symbolTable['K'] = new BarcodeSymbol('K', 75, new byte[0x0A] { 1, 2, 1, 1, 1, 2, 2, 1, 2, 1 });
			symbolTable['L'] = new BarcodeSymbol('L', 76, new byte[0x0A] { 1, 1, 1, 2, 1, 2, 2, 1, 2, 1 });
			symbolTable['M'] = new BarcodeSymbol('M', 77, new byte[0x0A] { 1, 1, 1, 1, 1, 1, 2, 2, 2, 2 });
			symbolTable['N'] = new BarcodeSymbol('N', 78, new byte[0x0A] { 1, 2, 1, 1, 1, 1, 2, 2, 2, 1 });
			symbolTable['O'] = new BarcodeSymbol('O', 79, new byte[0x0A] { 1, 1, 1, 2, 1, 1, 2, 2, 2, 1 });
			symbolTable['P'] = new BarcodeSymbol('P', 80, new byte[0x0A] { 2, 1, 1, 1, 1, 2, 2, 2, 1, 1 });
			symbolTable['Q'] = new BarcodeSymbol('Q', 81, new byte[0x0A] { 2, 2, 1, 1, 1, 1, 2, 1, 1, 2 });
			symbolTable['R'] = new BarcodeSymbol('R', 82, new byte[0x0A] { 2, 1, 1, 2, 1, 1, 2, 1, 1, 2 });
			symbolTable['S'] = new BarcodeSymbol('S', 83, new byte[0x0A] { 2, 2, 1, 2, 1, 1, 2, 1, 1, 1 });
			symbolTable['T'] = new BarcodeSymbol('T', 84, new byte[0x0A] { 2, 1, 1, 1, 1, 2, 2, 1, 1, 2 });
			symbolTable['U'] = new BarcodeSymbol('U', 85, new byte[0x0A] { 2, 2, 1, 1, 1, 2, 2, 1, 1, 1 });
			symbolTable['V'] = new BarcodeSymbol('V', 86, new byte[0x0A] { 2, 1, 1, 2, 1, 2, 2, 1, 1, 1 });
			symbolTable['W'] = new BarcodeSymbol('W', 87, new byte[0x0A] { 2, 1, 1, 1, 1, 1, 2, 2, 1, 2 });
			symbolTable['X'] = new BarcodeSymbol('X', 88, new byte[0x0A] { 2, 2, 1, 1, 1, 1, 2, 2, 1, 1 });
			symbolTable['Y'] = new BarcodeSymbol('Y', 89, new byte[0x0A] { 2, 1, 1, 2, 1, 1, 2, 2, 1, 1 });
			symbolTable['Z'] = new BarcodeSymbol('Z', 90, new byte[0x0A] { 1, 1, 2, 1, 1, 2, 2, 2, 1, 1 });
			symbolTable['['] = new BarcodeSymbol('[', 91, new byte[0x0A] { 1, 2, 2, 1, 1, 1, 2, 1, 1, 2 });
			symbolTable['\\'] = new BarcodeSymbol('\\', 92, new byte[0x0A] { 1, 1, 2, 2, 1, 1, 2, 1, 1, 2 });
			symbolTable[']'] = new BarcodeSymbol(']', 93, new byte[0x0A] { 1, 2, 2, 2, 1, 1, 2, 1, 1, 1 });
			symbolTable['^'] = new BarcodeSymbol('^', 94, new byte[0x0A] { 1, 1, 2, 1, 1, 2, 2, 1, 1, 2 });
			symbolTable['_'] = new BarcodeSymbol('_', 95, new byte[0x0A] { 1, 2, 2, 1, 1, 2, 2, 1, 1, 1 });
			symbolTable['`'] = new BarcodeSymbol('`', 96, new byte[0x0A] { 1, 1, 2, 2, 1, 2, 2, 1, 1, 1 });
			symbolTable['a'] = new BarcodeSymbol('a', 97, new byte[0x0A] { 1, 1, 2, 1, 1, 1, 2, 2, 1, 2 });
			symbolTable['b'] = new BarcodeSymbol('b', 98, new byte[0x0A] { 1, 2, 2, 1, 1, 1, 2, 2, 1, 1 });
			symbolTable['c'] = new BarcodeSymbol('c', 99, new byte[0x0A] { 1, 1, 2, 2, 1, 1, 2, 2, 1, 1 });
			// The start and stop entries both have value 0 and shorter patterns, with four and
			// three elements. Their char codes are above 99, so they can never collide with a key
			// produced by pairing digits.
			symbolTable['þ'] = new BarcodeSymbol('þ', 0, new byte[4] { 1, 1, 1, 1 });
			symbolTable['ÿ'] = new BarcodeSymbol('ÿ', 0, new byte[3] { 2, 1, 1 });
		}

		/// <summary>
		/// Gets the final symbols, which includes control symbols and data, which will be encoded into barcode.
		/// </summary>
		/// <returns></returns>
		protected override string GetBarcodeSymbols()
		{
			// The start and stop strings are empty when the symbol is '\0' or
			// showStartStopCharacters is false, and the result then holds only the paired data
			// chars. They are added outside GetDataToEncode because that method parses every slice
			// as a number and would fail on them.
			string startSymbolStr = startSymbol == '\0' || !showStartStopCharacters ? "" : new string(startSymbol, 1);
			string stopSymbolStr = stopSymbol == '\0' || !showStartStopCharacters ? "" : new string(stopSymbol, 1);
			char[] checkSumChars = null;
			string checkSumCharsStr = "";

			// The checksum is appended to data before pairing, so it is padded and paired together
			// with the data. For example, data "123" with a one-digit checksum gives four digits,
			// so no leading "0" is added. A null return adds nothing. Each checksum char must be a
			// digit, or int.Parse in GetDataToEncode throws.
			checkSumChars = GetCheckSumSymbols();
			if (checkSumChars != null)
			{
				for (int i = 0; i < checkSumChars.Length; i++)
				{
					checkSumCharsStr += checkSumChars[i];
				}
			}
			// Example with start and stop shown, data "1234" and no checksum: the result is 'þ',
			// then the chars with codes 12 and 34, then 'ÿ'.
			return startSymbolStr +
			GetDataToEncode(data + checkSumCharsStr)
				+ stopSymbolStr;
		}

		/// <summary>
		/// Gets the data to encode.
		/// numbers between 00 and 99 inclusive.
		/// Encoded simply by changing numerical values to text representation.
		/// </summary>
		/// <param name="originalData">The original data.</param>
		/// <returns></returns>
		protected override string GetDataToEncode(string originalData)
		{
			StringBuilder dataBuilder = new StringBuilder();

			//Makes it an even number to allow appropriate encoding
			if (originalData.Length % 2 == 1)
				originalData = "0" + originalData;
			// Example: "12345" is padded to "012345", and the loop reads the slices "01", "23" and
			// "45" at i = 0, 2 and 4. Stepping by two is only safe because the padding above makes
			// the length even, so Substring never runs past the end.
			for (int i = 0; i < originalData.Length; i = i + 2)
			{
				char c = (char)int.Parse(originalData.Substring(i, 2));
				dataBuilder.Append(c);
			}
			// The output has half as many chars as the padded input, and empty input returns an
			// empty string.
			return dataBuilder.ToString();
		}
	}
}
