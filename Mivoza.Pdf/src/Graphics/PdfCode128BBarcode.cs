/*
 * Encodes data as Code128 without the base class's set switching. Initialize keeps the base setup
 * (stop symbol, zero gap, checksum flags), then replaces the start symbol and narrows
 * allowedSymbols. It also fills symbolTable with one BarcodeSymbol per character. Because
 * GetDataToEncode returns the data unchanged and isMixedBarcode is false, the base class never
 * builds virtual keys for this barcode. Data characters are looked up in symbolTable directly, and
 * the base GetCheckSumSymbols turns the mod-103 weighted sum back into a character through
 * GetSymbolByValue.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents class that allows to create Code128-B barcodes.
	/// </summary>
	public class PdfCode128BBarcode : PdfCode128Barcode
	{
		/// <summary>
		/// Specifies symbol shift of set A to set B.
		/// </summary>
		internal const char generatorLength = 'ô';

		/// <summary>
		/// Specifies symbol shift of set A to set C.
		/// </summary>
		internal const char filterList = 'ü';

		/// <summary>
		/// Specifies symbol shift of set B to set A.
		/// </summary>
		internal const char sessionCollection = 'ú';

		/// <summary>
		/// Initializes new instance of the <see cref="PdfCode128BBarcode"/> class.
		/// </summary>
		public PdfCode128BBarcode()
		{
			// Runs after the implicit base constructor, which sets isMixedBarcode to true, so this
			// overrides it. With false, the base GetCheckSumSymbols converts the checksum through
			// GetSymbolByValue instead of adding checkSumOffset.
			isMixedBarcode = false;
		}

		/// <summary>
		/// Initializes new instance of the <see cref="PdfCode128BBarcode"/> class and sets barcode data.
		/// </summary>
		/// <param name="data">Barcode data.</param>
		public PdfCode128BBarcode(string data)
			: base(data)
		{
			// base(data) chains to the base parameterless constructor and then assigns Data, all
			// before this line. So the flag is still true while the Data setter runs and becomes
			// false only afterwards.
			isMixedBarcode = false;
		}

		/// <summary>
		/// Initializes instance of the <see cref="PdfCode128BBarcode"/> class.
		/// </summary>
		protected override void Initialize()
		{
			// Must run first: the base sets the stop symbol, the intercharacter gap and the
			// checksum flags, and also assigns its own wider allowedSymbols, which the assignment
			// below then replaces.
			base.Initialize();

			// This is the key of the value-104 entry added below. GetCheckSumSymbols seeds its sum
			// with symbolTable[startSymbol].SymbolValue, so every checksum for this barcode starts
			// from 104.
			startSymbol = '\u00FD';

            allowedSymbols = " !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\u007F\u00F0\u00F1\u00F2\u00F3\u00F4";

            // Each entry pairs a character with the SymbolValue used for the checksum and with an
            // element array passed to BarcodeSymbol. From space through DEL the value equals the
            // character's position in allowedSymbols, which is its code minus 32; for example, 'A'
            // (65) has value 33.
            symbolTable[' '] = new BarcodeSymbol(' ', 0, new byte[] { 2, 1, 2, 2, 2, 2 });
			symbolTable['!'] = new BarcodeSymbol('!', 1, new byte[] { 2, 2, 2, 1, 2, 2 });
			symbolTable['"'] = new BarcodeSymbol('"', 2, new byte[] { 2, 2, 2, 2, 2, 1 });
			symbolTable['#'] = new BarcodeSymbol('#', 3, new byte[] { 1, 2, 1, 2, 2, 3 });
			symbolTable['$'] = new BarcodeSymbol('$', 4, new byte[] { 1, 2, 1, 3, 2, 2 });
			symbolTable['%'] = new BarcodeSymbol('%', 5, new byte[] { 1, 3, 1, 2, 2, 2 });
			symbolTable['&'] = new BarcodeSymbol('&', 6, new byte[] { 1, 2, 2, 2, 1, 3 });
			symbolTable['\''] = new BarcodeSymbol('\'', 7, new byte[] { 1, 2, 2, 3, 1, 2 });
			symbolTable['('] = new BarcodeSymbol('(', 8, new byte[] { 1, 3, 2, 2, 1, 2 });
			symbolTable[')'] = new BarcodeSymbol(')', 9, new byte[] { 2, 2, 1, 2, 1, 3 });
			symbolTable['*'] = new BarcodeSymbol('*', 10, new byte[] { 2, 2, 1, 3, 1, 2 });
			symbolTable['+'] = new BarcodeSymbol('+', 11, new byte[] { 2, 3, 1, 2, 1, 2 });
			symbolTable[','] = new BarcodeSymbol(',', 12, new byte[] { 1, 1, 2, 2, 3, 2 });
			symbolTable['-'] = new BarcodeSymbol('-', 13, new byte[] { 1, 2, 2, 1, 3, 2 });
			symbolTable['.'] = new BarcodeSymbol('.', 14, new byte[] { 1, 2, 2, 2, 3, 1 });
			symbolTable['/'] = new BarcodeSymbol('/', 15, new byte[] { 1, 1, 3, 2, 2, 2 });
			symbolTable['0'] = new BarcodeSymbol('0', 16, new byte[] { 1, 2, 3, 1, 2, 2 });
			symbolTable['1'] = new BarcodeSymbol('1', 17, new byte[] { 1, 2, 3, 2, 2, 1 });
			symbolTable['2'] = new BarcodeSymbol('2', 18, new byte[] { 2, 2, 3, 2, 1, 1 });
			symbolTable['3'] = new BarcodeSymbol('3', 19, new byte[] { 2, 2, 1, 1, 3, 2 });
			symbolTable['4'] = new BarcodeSymbol('4', 20, new byte[] { 2, 2, 1, 2, 3, 1 });
			symbolTable['5'] = new BarcodeSymbol('5', 21, new byte[] { 2, 1, 3, 2, 1, 2 });
			symbolTable['6'] = new BarcodeSymbol('6', 22, new byte[] { 2, 2, 3, 1, 1, 2 });
			symbolTable['7'] = new BarcodeSymbol('7', 23, new byte[] { 3, 1, 2, 1, 3, 1 });
			symbolTable['8'] = new BarcodeSymbol('8', 24, new byte[] { 3, 1, 1, 2, 2, 2 });
			symbolTable['9'] = new BarcodeSymbol('9', 25, new byte[] { 3, 2, 1, 1, 2, 2 });
			symbolTable[':'] = new BarcodeSymbol(':', 26, new byte[] { 3, 2, 1, 2, 2, 1 });
			symbolTable[';'] = new BarcodeSymbol(';', 27, new byte[] { 3, 1, 2, 2, 1, 2 });
			symbolTable['<'] = new BarcodeSymbol('<', 28, new byte[] { 3, 2, 2, 1, 1, 2 });
			symbolTable['='] = new BarcodeSymbol('=', 29, new byte[] { 3, 2, 2, 2, 1, 1 });
			symbolTable['>'] = new BarcodeSymbol('>', 30, new byte[] { 2, 1, 2, 1, 2, 3 });
			symbolTable['?'] = new BarcodeSymbol('?', 31, new byte[] { 2, 1, 2, 3, 2, 1 });
			symbolTable['@'] = new BarcodeSymbol('@', 32, new byte[] { 2, 3, 2, 1, 2, 1 });
			symbolTable['A'] = new BarcodeSymbol('A', 33, new byte[] { 1, 1, 1, 3, 2, 3 });
			symbolTable['B'] = new BarcodeSymbol('B', 34, new byte[] { 1, 3, 1, 1, 2, 3 });
			symbolTable['C'] = new BarcodeSymbol('C', 35, new byte[] { 1, 3, 1, 3, 2, 1 });
			symbolTable['D'] = new BarcodeSymbol('D', 36, new byte[] { 1, 1, 2, 3, 1, 3 });
			symbolTable['E'] = new BarcodeSymbol('E', 37, new byte[] { 1, 3, 2, 1, 1, 3 });
			symbolTable['F'] = new BarcodeSymbol('F', 38, new byte[] { 1, 3, 2, 3, 1, 1 });
			symbolTable['G'] = new BarcodeSymbol('G', 39, new byte[] { 2, 1, 1, 3, 1, 3 });
			symbolTable['H'] = new BarcodeSymbol('H', 40, new byte[] { 2, 3, 1, 1, 1, 3 });
			symbolTable['I'] = new BarcodeSymbol('I', 41, new byte[] { 2, 3, 1, 3, 1, 1 });
			symbolTable['J'] = new BarcodeSymbol('J', 42, new byte[] { 1, 1, 2, 1, 3, 3 });
			symbolTable['K'] = new BarcodeSymbol('K', 43, new byte[] { 1, 1, 2, 3, 3, 1 });
			symbolTable['L'] = new BarcodeSymbol('L', 44, new byte[] { 1, 3, 2, 1, 3, 1 });
			symbolTable['M'] = new BarcodeSymbol('M', 45, new byte[] { 1, 1, 3, 1, 2, 3 });
			symbolTable['N'] = new BarcodeSymbol('N', 46, new byte[] { 1, 1, 3, 3, 2, 1 });
			symbolTable['O'] = new BarcodeSymbol('O', 47, new byte[] { 1, 3, 3, 1, 2, 1 });
			symbolTable['P'] = new BarcodeSymbol('P', 48, new byte[] { 3, 1, 3, 1, 2, 1 });
			symbolTable['Q'] = new BarcodeSymbol('Q', 49, new byte[] { 2, 1, 1, 3, 3, 1 });
			symbolTable['R'] = new BarcodeSymbol('R', 50, new byte[] { 2, 3, 1, 1, 3, 1 });
			symbolTable['S'] = new BarcodeSymbol('S', 51, new byte[] { 2, 1, 3, 1, 1, 3 });
			symbolTable['T'] = new BarcodeSymbol('T', 52, new byte[] { 2, 1, 3, 3, 1, 1 });
			symbolTable['U'] = new BarcodeSymbol('U', 53, new byte[] { 2, 1, 3, 1, 3, 1 });
			symbolTable['V'] = new BarcodeSymbol('V', 54, new byte[] { 3, 1, 1, 1, 2, 3 });
			symbolTable['W'] = new BarcodeSymbol('W', 55, new byte[] { 3, 1, 1, 3, 2, 1 });
			symbolTable['X'] = new BarcodeSymbol('X', 56, new byte[] { 3, 3, 1, 1, 2, 1 });
			symbolTable['Y'] = new BarcodeSymbol('Y', 57, new byte[] { 3, 1, 2, 1, 1, 3 });
			symbolTable['Z'] = new BarcodeSymbol('Z', 58, new byte[] { 3, 1, 2, 3, 1, 1 });
			symbolTable['['] = new BarcodeSymbol('[', 59, new byte[] { 3, 3, 2, 1, 1, 1 });
			symbolTable['\\'] = new BarcodeSymbol('\\', 60, new byte[] { 3, 1, 4, 1, 1, 1 });
			symbolTable[']'] = new BarcodeSymbol(']', 61, new byte[] { 2, 2, 1, 4, 1, 1 });
			symbolTable['^'] = new BarcodeSymbol('^', 62, new byte[] { 4, 3, 1, 1, 1, 1 });
			symbolTable['_'] = new BarcodeSymbol('_', 63, new byte[] { 1, 1, 1, 2, 2, 4 });
			symbolTable['`'] = new BarcodeSymbol('`', 64, new byte[] { 1, 1, 1, 4, 2, 2 });
			symbolTable['a'] = new BarcodeSymbol('a', 65, new byte[] { 1, 2, 1, 1, 2, 4 });
			symbolTable['b'] = new BarcodeSymbol('b', 66, new byte[] { 1, 2, 1, 4, 2, 1 });
			symbolTable['c'] = new BarcodeSymbol('c', 67, new byte[] { 1, 4, 1, 1, 2, 2 });
			symbolTable['d'] = new BarcodeSymbol('d', 68, new byte[] { 1, 4, 1, 2, 2, 1 });
			symbolTable['e'] = new BarcodeSymbol('e', 69, new byte[] { 1, 1, 2, 2, 1, 4 });
			symbolTable['f'] = new BarcodeSymbol('f', 70, new byte[] { 1, 1, 2, 4, 1, 2 });
			symbolTable['g'] = new BarcodeSymbol('g', 71, new byte[] { 1, 2, 2, 1, 1, 4 });
			symbolTable['h'] = new BarcodeSymbol('h', 72, new byte[] { 1, 2, 2, 4, 1, 1 });
			symbolTable['i'] = new BarcodeSymbol('i', 73, new byte[] { 1, 4, 2, 1, 1, 2 });
			symbolTable['j'] = new BarcodeSymbol('j', 74, new byte[] { 1, 4, 2, 2, 1, 1 });
			symbolTable['k'] = new BarcodeSymbol('k', 75, new byte[] { 2, 4, 1, 2, 1, 1 });
			symbolTable['l'] = new BarcodeSymbol('l', 76, new byte[] { 2, 2, 1, 1, 1, 4 });
			symbolTable['m'] = new BarcodeSymbol('m', 77, new byte[] { 4, 1, 3, 1, 1, 1 });
			symbolTable['n'] = new BarcodeSymbol('n', 78, new byte[] { 2, 4, 1, 1, 1, 2 });
			symbolTable['o'] = new BarcodeSymbol('o', 79, new byte[] { 1, 3, 4, 1, 1, 1 });
			symbolTable['p'] = new BarcodeSymbol('p', 80, new byte[] { 1, 1, 1, 2, 4, 2 });
			symbolTable['q'] = new BarcodeSymbol('q', 81, new byte[] { 1, 2, 1, 1, 4, 2 });
			symbolTable['r'] = new BarcodeSymbol('r', 82, new byte[] { 1, 2, 1, 2, 4, 1 });
			symbolTable['s'] = new BarcodeSymbol('s', 83, new byte[] { 1, 1, 4, 2, 1, 2 });
			symbolTable['t'] = new BarcodeSymbol('t', 84, new byte[] { 1, 2, 4, 1, 1, 2 });
			symbolTable['u'] = new BarcodeSymbol('u', 85, new byte[] { 1, 2, 4, 2, 1, 1 });
			symbolTable['v'] = new BarcodeSymbol('v', 86, new byte[] { 4, 1, 1, 2, 1, 2 });
			symbolTable['w'] = new BarcodeSymbol('w', 87, new byte[] { 4, 2, 1, 1, 1, 2 });
			symbolTable['x'] = new BarcodeSymbol('x', 88, new byte[] { 4, 2, 1, 2, 1, 1 });
			symbolTable['y'] = new BarcodeSymbol('y', 89, new byte[] { 2, 1, 2, 1, 4, 1 });
			symbolTable['z'] = new BarcodeSymbol('z', 90, new byte[] { 2, 1, 4, 1, 2, 1 });
			symbolTable['{'] = new BarcodeSymbol('{', 91, new byte[] { 4, 1, 2, 1, 2, 1 });
			symbolTable['|'] = new BarcodeSymbol('|', 92, new byte[] { 1, 1, 1, 1, 4, 3 });
			symbolTable['}'] = new BarcodeSymbol('}', 93, new byte[] { 1, 1, 1, 3, 4, 1 });
			symbolTable['~'] = new BarcodeSymbol('~', 94, new byte[] { 1, 3, 1, 1, 4, 1 });
			symbolTable['\x007F'] = new BarcodeSymbol('\x007F', 95, new byte[] { 1, 1, 4, 1, 1, 3 });
			// From here the values are not in key order (for example 'ñ' is 97 and 'ò' is 96), so
			// a character's position in allowedSymbols no longer gives its value.
			symbolTable['ð'] = new BarcodeSymbol('ð', 102, new byte[] { 4, 1, 1, 1, 3, 1 });
			symbolTable['ñ'] = new BarcodeSymbol('ñ', 97, new byte[] { 4, 1, 1, 1, 1, 3 });
			symbolTable['ò'] = new BarcodeSymbol('ò', 96, new byte[] { 1, 1, 4, 3, 1, 1 });
			symbolTable['ó'] = new BarcodeSymbol('ó', 100, new byte[] { 1, 1, 4, 1, 3, 1 });
			// Same character as generatorLength. In set B mode the base class copies this entry
			// (value 98) when it shifts a single set A character.
			symbolTable['ô'] = new BarcodeSymbol('ô', 98, new byte[] { 4, 1, 1, 3, 1, 1 });
			// Same character as filterList. In set B mode the base class copies this entry (value
			// 99) when a run of four or more digits begins.
			symbolTable['ü'] = new BarcodeSymbol('ü', 99, new byte[] { 1, 1, 3, 1, 4, 1 });
			// Same character as sessionCollection. In set B mode the base class copies this entry
			// (value 101) when the next two characters fit set A and the first of them is not in
			// set B's list.
			symbolTable['ú'] = new BarcodeSymbol('ú', 101, new byte[] { 3, 1, 1, 1, 4, 1 });
			// Start symbol entry. Its value 104 is the unweighted first term of every checksum
			// sum, and the base class copies this entry through bBarcode.StartSymbol when it opens
			// a barcode in set B.
			symbolTable['ý'] = new BarcodeSymbol('ý', 104, new byte[] { 2, 1, 1, 2, 1, 4 });
			// Stop symbol set in the base Initialize. It is the only entry here with seven
			// elements and with value -1, and GetCheckSumSymbols never adds it because it sums
			// only the data characters.
			symbolTable['ÿ'] = new BarcodeSymbol('ÿ', -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
		}

		/// <summary>
		/// Returns data to encode.
		/// </summary>
		/// <param name="originalData">Original barcode data.</param>
		/// <returns>Data to encode, unchanged.</returns>
        protected override string GetDataToEncode(string originalData)
		{
			// Returning the input unchanged means GetCheckSumSymbols, which calls this, leaves
			// symbolTable as Initialize built it instead of clearing it like the base version. For
			// example, "AB" gives 104 + 33×1 + 34×2 = 205, and 205 % 103 = 102, so the checksum is
			// GetSymbolByValue(102), the value held by 'ð' in this table.
			return originalData;
		}
	}

}
