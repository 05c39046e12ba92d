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
			startSymbol = 'þ';
			stopSymbol = 'ÿ';
			// Only digits are accepted, because GetDataToEncode parses the data two characters at
			// a time as numbers.
			allowedSymbols = "0123456789";
			// Interleaved symbols are drawn back to back, so no gap is inserted between encoded
			// characters.
			intercharacterGapSize = 0;
			wideToNarrowRatio = 3;

			// One entry for every value from 0 to 99, keyed by the character with that code, to
			// match what GetDataToEncode produces. Each pattern has ten elements, one bar and one
			// space per element pair, interleaving the two digits. A 1 is narrow and a 2 is wide.
			// Adding or removing entries breaks the one-to-one match with the pair values.
			symbolTable['\0'] = new DeviceContext('\0', 0, new byte[0x0A] { 1, 1, 1, 1, 2, 2, 2, 2, 1, 1 });
			symbolTable['\u0001'] = new DeviceContext('\u0001', 1, new byte[0x0A] { 1, 2, 1, 1, 2, 1, 2, 1, 1, 2 });
			symbolTable['\u0002'] = new DeviceContext('\u0002', 2, new byte[0x0A] { 1, 1, 1, 2, 2, 1, 2, 1, 1, 2 });
			symbolTable['\u0003'] = new DeviceContext('\u0003', 3, new byte[0x0A] { 1, 2, 1, 2, 2, 1, 2, 1, 1, 1 });
			symbolTable['\u0004'] = new DeviceContext('\u0004', 4, new byte[0x0A] { 1, 1, 1, 1, 2, 2, 2, 1, 1, 2 });
			symbolTable['\u0005'] = new DeviceContext('\u0005', 5, new byte[0x0A] { 1, 2, 1, 1, 2, 2, 2, 1, 1, 1 });
			symbolTable['\u0006'] = new DeviceContext('\u0006', 6, new byte[0x0A] { 1, 1, 1, 2, 2, 2, 2, 1, 1, 1 });
			symbolTable['\u0007'] = new DeviceContext('\u0007', 7, new byte[0x0A] { 1, 1, 1, 1, 2, 1, 2, 2, 1, 2 });
			symbolTable['\u0008'] = new DeviceContext('\u0008', 8, new byte[0x0A] { 1, 2, 1, 1, 2, 1, 2, 2, 1, 1 });
			symbolTable['\t'] = new DeviceContext('\t', 9, new byte[0x0A] { 1, 1, 1, 2, 2, 1, 2, 2, 1, 1 });
			symbolTable['\n'] = new DeviceContext('\n', 10, new byte[0x0A] { 2, 1, 1, 1, 1, 2, 1, 2, 2, 1 });
			symbolTable['\u000B'] = new DeviceContext('\u000B', 11, new byte[0x0A] { 2, 2, 1, 1, 1, 1, 1, 1, 2, 2 });
			symbolTable['\u000C'] = new DeviceContext('\u000C', 12, new byte[0x0A] { 2, 1, 1, 2, 1, 1, 1, 1, 2, 2 });
			symbolTable['\r'] = new DeviceContext('\r', 13, new byte[0x0A] { 2, 2, 1, 2, 1, 1, 1, 1, 2, 1 });
			symbolTable['\u000E'] = new DeviceContext('\u000E', 14, new byte[0x0A] { 2, 1, 1, 1, 1, 2, 1, 1, 2, 2 });
			symbolTable['\u000F'] = new DeviceContext('\u000F', 15, new byte[0x0A] { 2, 2, 1, 1, 1, 2, 1, 1, 2, 1 });
			symbolTable['\u0010'] = new DeviceContext('\u0010', 16, new byte[0x0A] { 2, 1, 1, 2, 1, 2, 1, 1, 2, 1 });
			symbolTable['\u0011'] = new DeviceContext('\u0011', 17, new byte[0x0A] { 2, 1, 1, 1, 1, 1, 1, 2, 2, 2 });
			symbolTable['\u0012'] = new DeviceContext('\u0012', 18, new byte[0x0A] { 2, 2, 1, 1, 1, 1, 1, 2, 2, 1 });
			symbolTable['\u0013'] = new DeviceContext('\u0013', 19, new byte[0x0A] { 2, 1, 1, 2, 1, 1, 1, 2, 2, 1 });
			symbolTable['\u0014'] = new DeviceContext('\u0014', 20, new byte[0x0A] { 1, 1, 2, 1, 1, 2, 1, 2, 2, 1 });
			symbolTable['\u0015'] = new DeviceContext('\u0015', 21, new byte[0x0A] { 1, 2, 2, 1, 1, 1, 1, 1, 2, 2 });
			symbolTable['\u0016'] = new DeviceContext('\u0016', 22, new byte[0x0A] { 1, 1, 2, 2, 1, 1, 1, 1, 2, 2 });
			symbolTable['\u0017'] = new DeviceContext('\u0017', 23, new byte[0x0A] { 1, 2, 2, 2, 1, 1, 1, 1, 2, 1 });
			symbolTable['\u0018'] = new DeviceContext('\u0018', 24, new byte[0x0A] { 1, 1, 2, 1, 1, 2, 1, 1, 2, 2 });
			symbolTable['\u0019'] = new DeviceContext('\u0019', 25, new byte[0x0A] { 1, 2, 2, 1, 1, 2, 1, 1, 2, 1 });
			symbolTable['\u001A'] = new DeviceContext('\u001A', 26, new byte[0x0A] { 1, 1, 2, 2, 1, 2, 1, 1, 2, 1 });
			symbolTable['\u001B'] = new DeviceContext('\u001B', 27, new byte[0x0A] { 1, 1, 2, 1, 1, 1, 1, 2, 2, 2 });
			symbolTable['\u001C'] = new DeviceContext('\u001C', 28, new byte[0x0A] { 1, 2, 2, 1, 1, 1, 1, 2, 2, 1 });
			symbolTable['\u001D'] = new DeviceContext('\u001D', 29, new byte[0x0A] { 1, 1, 2, 2, 1, 1, 1, 2, 2, 1 });
			symbolTable['\u001E'] = new DeviceContext('\u001E', 30, new byte[0x0A] { 2, 1, 2, 1, 1, 2, 1, 2, 1, 1 });
			symbolTable['\u001F'] = new DeviceContext('\u001F', 31, new byte[0x0A] { 2, 2, 2, 1, 1, 1, 1, 1, 1, 2 });
			symbolTable[' '] = new DeviceContext(' ', 32, new byte[0x0A] { 2, 1, 2, 2, 1, 1, 1, 1, 1, 2 });
			symbolTable['!'] = new DeviceContext('!', 33, new byte[0x0A] { 2, 2, 2, 2, 1, 1, 1, 1, 1, 1 });
			symbolTable['\"'] = new DeviceContext('\"', 34, new byte[0x0A] { 2, 1, 2, 1, 1, 2, 1, 1, 1, 2 });
			symbolTable['#'] = new DeviceContext('#', 35, new byte[0x0A] { 2, 2, 2, 1, 1, 2, 1, 1, 1, 1 });
			symbolTable['$'] = new DeviceContext('$', 36, new byte[0x0A] { 2, 1, 2, 2, 1, 2, 1, 1, 1, 1 });
			symbolTable['%'] = new DeviceContext('%', 37, new byte[0x0A] { 2, 1, 2, 1, 1, 1, 1, 2, 1, 2 });
			symbolTable['&'] = new DeviceContext('&', 38, new byte[0x0A] { 2, 2, 2, 1, 1, 1, 1, 2, 1, 1 });
			symbolTable['\''] = new DeviceContext('\'', 39, new byte[0x0A] { 2, 1, 2, 2, 1, 1, 1, 2, 1, 1 });
			symbolTable['('] = new DeviceContext('(', 40, new byte[0x0A] { 1, 1, 1, 1, 2, 2, 1, 2, 2, 1 });
			symbolTable[')'] = new DeviceContext(')', 41, new byte[0x0A] { 1, 2, 1, 1, 2, 1, 1, 1, 2, 2 });
			symbolTable['*'] = new DeviceContext('*', 42, new byte[0x0A] { 1, 1, 1, 2, 2, 1, 1, 1, 2, 2 });
			symbolTable['+'] = new DeviceContext('+', 43, new byte[0x0A] { 1, 2, 1, 2, 2, 1, 1, 1, 2, 1 });
			symbolTable[','] = new DeviceContext(',', 44, new byte[0x0A] { 1, 1, 1, 1, 2, 2, 1, 1, 2, 2 });
			symbolTable['-'] = new DeviceContext('-', 45, new byte[0x0A] { 1, 2, 1, 1, 2, 2, 1, 1, 2, 1 });
			symbolTable['.'] = new DeviceContext('.', 46, new byte[0x0A] { 1, 1, 1, 2, 2, 2, 1, 1, 2, 1 });
			symbolTable['/'] = new DeviceContext('/', 47, new byte[0x0A] { 1, 1, 1, 1, 2, 1, 1, 2, 2, 2 });
			symbolTable['0'] = new DeviceContext('0', 48, new byte[0x0A] { 1, 2, 1, 1, 2, 1, 1, 2, 2, 1 });
			symbolTable['1'] = new DeviceContext('1', 49, new byte[0x0A] { 1, 1, 1, 2, 2, 1, 1, 2, 2, 1 });
			symbolTable['2'] = new DeviceContext('2', 50, new byte[0x0A] { 2, 1, 1, 1, 2, 2, 1, 2, 1, 1 });
			symbolTable['3'] = new DeviceContext('3', 51, new byte[0x0A] { 2, 2, 1, 1, 2, 1, 1, 1, 1, 2 });
			symbolTable['4'] = new DeviceContext('4', 52, new byte[0x0A] { 2, 1, 1, 2, 2, 1, 1, 1, 1, 2 });
			symbolTable['5'] = new DeviceContext('5', 53, new byte[0x0A] { 2, 2, 1, 2, 2, 1, 1, 1, 1, 1 });
			symbolTable['6'] = new DeviceContext('6', 54, new byte[0x0A] { 2, 1, 1, 1, 2, 2, 1, 1, 1, 2 });
			symbolTable['7'] = new DeviceContext('7', 55, new byte[0x0A] { 2, 2, 1, 1, 2, 2, 1, 1, 1, 1 });
			symbolTable['8'] = new DeviceContext('8', 56, new byte[0x0A] { 2, 1, 1, 2, 2, 2, 1, 1, 1, 1 });
			symbolTable['9'] = new DeviceContext('9', 57, new byte[0x0A] { 2, 1, 1, 1, 2, 1, 1, 2, 1, 2 });
			symbolTable[':'] = new DeviceContext(':', 58, new byte[0x0A] { 2, 2, 1, 1, 2, 1, 1, 2, 1, 1 });
			symbolTable[';'] = new DeviceContext(';', 59, new byte[0x0A] { 2, 1, 1, 2, 2, 1, 1, 2, 1, 1 });
			symbolTable['<'] = new DeviceContext('<', 60, new byte[0x0A] { 1, 1, 2, 1, 2, 2, 1, 2, 1, 1 });
			symbolTable['='] = new DeviceContext('=', 61, new byte[0x0A] { 1, 2, 2, 1, 2, 1, 1, 1, 1, 2 });
			symbolTable['>'] = new DeviceContext('>', 62, new byte[0x0A] { 1, 1, 2, 2, 2, 1, 1, 1, 1, 2 });
			symbolTable['?'] = new DeviceContext('?', 63, new byte[0x0A] { 1, 2, 2, 2, 2, 1, 1, 1, 1, 1 });
			symbolTable['@'] = new DeviceContext('@', 64, new byte[0x0A] { 1, 1, 2, 1, 2, 2, 1, 1, 1, 2 });
			symbolTable['A'] = new DeviceContext('A', 65, new byte[0x0A] { 1, 2, 2, 1, 2, 2, 1, 1, 1, 1 });
			symbolTable['B'] = new DeviceContext('B', 66, new byte[0x0A] { 1, 1, 2, 2, 2, 2, 1, 1, 1, 1 });
			symbolTable['C'] = new DeviceContext('C', 67, new byte[0x0A] { 1, 1, 2, 1, 2, 1, 1, 2, 1, 2 });
			symbolTable['D'] = new DeviceContext('D', 68, new byte[0x0A] { 1, 2, 2, 1, 2, 1, 1, 2, 1, 1 });
			symbolTable['E'] = new DeviceContext('E', 69, new byte[0x0A] { 1, 1, 2, 2, 2, 1, 1, 2, 1, 1 });
			symbolTable['F'] = new DeviceContext('F', 70, new byte[0x0A] { 1, 1, 1, 1, 1, 2, 2, 2, 2, 1 });
			symbolTable['G'] = new DeviceContext('G', 71, new byte[0x0A] { 1, 2, 1, 1, 1, 1, 2, 1, 2, 2 });
			symbolTable['H'] = new DeviceContext('H', 72, new byte[0x0A] { 1, 1, 1, 2, 1, 1, 2, 1, 2, 2 });
			symbolTable['I'] = new DeviceContext('I', 73, new byte[0x0A] { 1, 2, 1, 2, 1, 1, 2, 1, 2, 1 });
			symbolTable['J'] = new DeviceContext('J', 74, new byte[0x0A] { 1, 1, 1, 1, 1, 2, 2, 1, 2, 2 });
			symbolTable['K'] = new DeviceContext('K', 75, new byte[0x0A] { 1, 2, 1, 1, 1, 2, 2, 1, 2, 1 });
			symbolTable['L'] = new DeviceContext('L', 76, new byte[0x0A] { 1, 1, 1, 2, 1, 2, 2, 1, 2, 1 });
			symbolTable['M'] = new DeviceContext('M', 77, new byte[0x0A] { 1, 1, 1, 1, 1, 1, 2, 2, 2, 2 });
			symbolTable['N'] = new DeviceContext('N', 78, new byte[0x0A] { 1, 2, 1, 1, 1, 1, 2, 2, 2, 1 });
			symbolTable['O'] = new DeviceContext('O', 79, new byte[0x0A] { 1, 1, 1, 2, 1, 1, 2, 2, 2, 1 });
			symbolTable['P'] = new DeviceContext('P', 80, new byte[0x0A] { 2, 1, 1, 1, 1, 2, 2, 2, 1, 1 });
			symbolTable['Q'] = new DeviceContext('Q', 81, new byte[0x0A] { 2, 2, 1, 1, 1, 1, 2, 1, 1, 2 });
			symbolTable['R'] = new DeviceContext('R', 82, new byte[0x0A] { 2, 1, 1, 2, 1, 1, 2, 1, 1, 2 });
			symbolTable['S'] = new DeviceContext('S', 83, new byte[0x0A] { 2, 2, 1, 2, 1, 1, 2, 1, 1, 1 });
			symbolTable['T'] = new DeviceContext('T', 84, new byte[0x0A] { 2, 1, 1, 1, 1, 2, 2, 1, 1, 2 });
			symbolTable['U'] = new DeviceContext('U', 85, new byte[0x0A] { 2, 2, 1, 1, 1, 2, 2, 1, 1, 1 });
			symbolTable['V'] = new DeviceContext('V', 86, new byte[0x0A] { 2, 1, 1, 2, 1, 2, 2, 1, 1, 1 });
			symbolTable['W'] = new DeviceContext('W', 87, new byte[0x0A] { 2, 1, 1, 1, 1, 1, 2, 2, 1, 2 });
			symbolTable['X'] = new DeviceContext('X', 88, new byte[0x0A] { 2, 2, 1, 1, 1, 1, 2, 2, 1, 1 });
			symbolTable['Y'] = new DeviceContext('Y', 89, new byte[0x0A] { 2, 1, 1, 2, 1, 1, 2, 2, 1, 1 });
			symbolTable['Z'] = new DeviceContext('Z', 90, new byte[0x0A] { 1, 1, 2, 1, 1, 2, 2, 2, 1, 1 });
			symbolTable['['] = new DeviceContext('[', 91, new byte[0x0A] { 1, 2, 2, 1, 1, 1, 2, 1, 1, 2 });
			symbolTable['\\'] = new DeviceContext('\\', 92, new byte[0x0A] { 1, 1, 2, 2, 1, 1, 2, 1, 1, 2 });
			symbolTable[']'] = new DeviceContext(']', 93, new byte[0x0A] { 1, 2, 2, 2, 1, 1, 2, 1, 1, 1 });
			symbolTable['^'] = new DeviceContext('^', 94, new byte[0x0A] { 1, 1, 2, 1, 1, 2, 2, 1, 1, 2 });
			symbolTable['_'] = new DeviceContext('_', 95, new byte[0x0A] { 1, 2, 2, 1, 1, 2, 2, 1, 1, 1 });
			symbolTable['`'] = new DeviceContext('`', 96, new byte[0x0A] { 1, 1, 2, 2, 1, 2, 2, 1, 1, 1 });
			symbolTable['a'] = new DeviceContext('a', 97, new byte[0x0A] { 1, 1, 2, 1, 1, 1, 2, 2, 1, 2 });
			symbolTable['b'] = new DeviceContext('b', 98, new byte[0x0A] { 1, 2, 2, 1, 1, 1, 2, 2, 1, 1 });
			symbolTable['c'] = new DeviceContext('c', 99, new byte[0x0A] { 1, 1, 2, 2, 1, 1, 2, 2, 1, 1 });
			// The start and stop entries have four and three elements rather than ten. Their value
			// of 0 is not a data value; they are found through startSymbol and stopSymbol, so
			// their keys must stay equal to the characters assigned above.
			symbolTable['þ'] = new DeviceContext('þ', 0, new byte[4] { 1, 1, 1, 1 });
			symbolTable['ÿ'] = new DeviceContext('ÿ', 0, new byte[3] { 2, 1, 1 });
		}

		/// <summary>
		/// Gets the final symbols, which includes control symbols and data, which will be encoded into barcode.
		/// </summary>
		/// <returns></returns>
		protected override string GetBarcodeSymbols()
		{
			// The start and stop characters are added only when a symbol is set (not '\0') and
			// showStartStopCharacters is true. Otherwise they are left out of the returned string.
			string startSymbolStr = startSymbol == '\0' || !showStartStopCharacters ? "" : new string(startSymbol, 1);
			string stopSymbolStr = stopSymbol == '\0' || !showStartStopCharacters ? "" : new string(stopSymbol, 1);
			char[] checkSumChars = null;
			string checkSumCharsStr = "";

			// A null result means there is no check digit, and the data is encoded as it is.
			checkSumChars = GetCheckSumSymbols();
			if (checkSumChars != null)
			{
				for (int i = 0; i < checkSumChars.Length; i++)
				{
					checkSumCharsStr += checkSumChars[i];
				}
			}
			// The checksum is appended before pairing, so it counts toward the length parity.
			// "1234" plus one check digit becomes five digits and is then padded to six.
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
			for (int i = 0; i < originalData.Length; i = i + 2)
			{
				// Each pair of digits becomes one character whose code is the pair's value, 0 to
				// 99. This is why Initialize keys its table by those codes and not by the digits
				// themselves. For example, "012345" gives the characters with codes 1, 23 and 45.
				// A non-digit character makes int.Parse throw a FormatException.
				char c = (char)int.Parse(originalData.Substring(i, 2));
				dataBuilder.Append(c);
			}
			return dataBuilder.ToString();
		}
	}
}
