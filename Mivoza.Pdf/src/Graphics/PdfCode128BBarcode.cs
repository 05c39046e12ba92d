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
			// Clearing the mixed flag makes GetCheckSumSymbols look up the check symbol by its
			// plain value, which is right here because this class never stores virtual keys.
			isMixedBarcode = false;
		}

		/// <summary>
		/// Initializes new instance of the <see cref="PdfCode128BBarcode"/> class and sets barcode data.
		/// </summary>
		/// <param name="data">Barcode data.</param>
		public PdfCode128BBarcode(string data)
			: base(data)
		{
			isMixedBarcode = false;
		}

		/// <summary>
		/// Initializes instance of the <see cref="PdfCode128BBarcode"/> class.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			// Set B always starts with this symbol, value 104, which also seeds the weighted
			// checksum sum.
			startSymbol = '\u00FD';

            // Control characters below the space are not listed, so they cannot be encoded in this
            // set.
            allowedSymbols = " !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\u007F\u00F0\u00F1\u00F2\u00F3\u00F4";

            // Each entry pairs a character with its symbol value, which is used in the checksum,
            // and its six bar and space widths.
            symbolTable[' '] = new DeviceContext(' ', 0, new byte[] { 2, 1, 2, 2, 2, 2 });
			symbolTable['!'] = new DeviceContext('!', 1, new byte[] { 2, 2, 2, 1, 2, 2 });
			symbolTable['"'] = new DeviceContext('"', 2, new byte[] { 2, 2, 2, 2, 2, 1 });
			symbolTable['#'] = new DeviceContext('#', 3, new byte[] { 1, 2, 1, 2, 2, 3 });
			symbolTable['$'] = new DeviceContext('$', 4, new byte[] { 1, 2, 1, 3, 2, 2 });
			symbolTable['%'] = new DeviceContext('%', 5, new byte[] { 1, 3, 1, 2, 2, 2 });
			symbolTable['&'] = new DeviceContext('&', 6, new byte[] { 1, 2, 2, 2, 1, 3 });
			symbolTable['\''] = new DeviceContext('\'', 7, new byte[] { 1, 2, 2, 3, 1, 2 });
			symbolTable['('] = new DeviceContext('(', 8, new byte[] { 1, 3, 2, 2, 1, 2 });
			symbolTable[')'] = new DeviceContext(')', 9, new byte[] { 2, 2, 1, 2, 1, 3 });
			symbolTable['*'] = new DeviceContext('*', 10, new byte[] { 2, 2, 1, 3, 1, 2 });
			symbolTable['+'] = new DeviceContext('+', 11, new byte[] { 2, 3, 1, 2, 1, 2 });
			symbolTable[','] = new DeviceContext(',', 12, new byte[] { 1, 1, 2, 2, 3, 2 });
			symbolTable['-'] = new DeviceContext('-', 13, new byte[] { 1, 2, 2, 1, 3, 2 });
			symbolTable['.'] = new DeviceContext('.', 14, new byte[] { 1, 2, 2, 2, 3, 1 });
			symbolTable['/'] = new DeviceContext('/', 15, new byte[] { 1, 1, 3, 2, 2, 2 });
			symbolTable['0'] = new DeviceContext('0', 16, new byte[] { 1, 2, 3, 1, 2, 2 });
			symbolTable['1'] = new DeviceContext('1', 17, new byte[] { 1, 2, 3, 2, 2, 1 });
			symbolTable['2'] = new DeviceContext('2', 18, new byte[] { 2, 2, 3, 2, 1, 1 });
			symbolTable['3'] = new DeviceContext('3', 19, new byte[] { 2, 2, 1, 1, 3, 2 });
			symbolTable['4'] = new DeviceContext('4', 20, new byte[] { 2, 2, 1, 2, 3, 1 });
			symbolTable['5'] = new DeviceContext('5', 21, new byte[] { 2, 1, 3, 2, 1, 2 });
			symbolTable['6'] = new DeviceContext('6', 22, new byte[] { 2, 2, 3, 1, 1, 2 });
			symbolTable['7'] = new DeviceContext('7', 23, new byte[] { 3, 1, 2, 1, 3, 1 });
			symbolTable['8'] = new DeviceContext('8', 24, new byte[] { 3, 1, 1, 2, 2, 2 });
			symbolTable['9'] = new DeviceContext('9', 25, new byte[] { 3, 2, 1, 1, 2, 2 });
			symbolTable[':'] = new DeviceContext(':', 26, new byte[] { 3, 2, 1, 2, 2, 1 });
			symbolTable[';'] = new DeviceContext(';', 27, new byte[] { 3, 1, 2, 2, 1, 2 });
			symbolTable['<'] = new DeviceContext('<', 28, new byte[] { 3, 2, 2, 1, 1, 2 });
			symbolTable['='] = new DeviceContext('=', 29, new byte[] { 3, 2, 2, 2, 1, 1 });
			symbolTable['>'] = new DeviceContext('>', 30, new byte[] { 2, 1, 2, 1, 2, 3 });
			symbolTable['?'] = new DeviceContext('?', 31, new byte[] { 2, 1, 2, 3, 2, 1 });
			symbolTable['@'] = new DeviceContext('@', 32, new byte[] { 2, 3, 2, 1, 2, 1 });
			symbolTable['A'] = new DeviceContext('A', 33, new byte[] { 1, 1, 1, 3, 2, 3 });
			symbolTable['B'] = new DeviceContext('B', 34, new byte[] { 1, 3, 1, 1, 2, 3 });
			symbolTable['C'] = new DeviceContext('C', 35, new byte[] { 1, 3, 1, 3, 2, 1 });
			symbolTable['D'] = new DeviceContext('D', 36, new byte[] { 1, 1, 2, 3, 1, 3 });
			symbolTable['E'] = new DeviceContext('E', 37, new byte[] { 1, 3, 2, 1, 1, 3 });
			symbolTable['F'] = new DeviceContext('F', 38, new byte[] { 1, 3, 2, 3, 1, 1 });
			symbolTable['G'] = new DeviceContext('G', 39, new byte[] { 2, 1, 1, 3, 1, 3 });
			symbolTable['H'] = new DeviceContext('H', 40, new byte[] { 2, 3, 1, 1, 1, 3 });
			symbolTable['I'] = new DeviceContext('I', 41, new byte[] { 2, 3, 1, 3, 1, 1 });
			symbolTable['J'] = new DeviceContext('J', 42, new byte[] { 1, 1, 2, 1, 3, 3 });
			symbolTable['K'] = new DeviceContext('K', 43, new byte[] { 1, 1, 2, 3, 3, 1 });
			symbolTable['L'] = new DeviceContext('L', 44, new byte[] { 1, 3, 2, 1, 3, 1 });
			symbolTable['M'] = new DeviceContext('M', 45, new byte[] { 1, 1, 3, 1, 2, 3 });
			symbolTable['N'] = new DeviceContext('N', 46, new byte[] { 1, 1, 3, 3, 2, 1 });
			symbolTable['O'] = new DeviceContext('O', 47, new byte[] { 1, 3, 3, 1, 2, 1 });
			symbolTable['P'] = new DeviceContext('P', 48, new byte[] { 3, 1, 3, 1, 2, 1 });
			symbolTable['Q'] = new DeviceContext('Q', 49, new byte[] { 2, 1, 1, 3, 3, 1 });
			symbolTable['R'] = new DeviceContext('R', 50, new byte[] { 2, 3, 1, 1, 3, 1 });
			symbolTable['S'] = new DeviceContext('S', 51, new byte[] { 2, 1, 3, 1, 1, 3 });
			symbolTable['T'] = new DeviceContext('T', 52, new byte[] { 2, 1, 3, 3, 1, 1 });
			symbolTable['U'] = new DeviceContext('U', 53, new byte[] { 2, 1, 3, 1, 3, 1 });
			symbolTable['V'] = new DeviceContext('V', 54, new byte[] { 3, 1, 1, 1, 2, 3 });
			symbolTable['W'] = new DeviceContext('W', 55, new byte[] { 3, 1, 1, 3, 2, 1 });
			symbolTable['X'] = new DeviceContext('X', 56, new byte[] { 3, 3, 1, 1, 2, 1 });
			symbolTable['Y'] = new DeviceContext('Y', 57, new byte[] { 3, 1, 2, 1, 1, 3 });
			symbolTable['Z'] = new DeviceContext('Z', 58, new byte[] { 3, 1, 2, 3, 1, 1 });
			symbolTable['['] = new DeviceContext('[', 59, new byte[] { 3, 3, 2, 1, 1, 1 });
			symbolTable['\\'] = new DeviceContext('\\', 60, new byte[] { 3, 1, 4, 1, 1, 1 });
			symbolTable[']'] = new DeviceContext(']', 61, new byte[] { 2, 2, 1, 4, 1, 1 });
			symbolTable['^'] = new DeviceContext('^', 62, new byte[] { 4, 3, 1, 1, 1, 1 });
			symbolTable['_'] = new DeviceContext('_', 63, new byte[] { 1, 1, 1, 2, 2, 4 });
			symbolTable['`'] = new DeviceContext('`', 64, new byte[] { 1, 1, 1, 4, 2, 2 });
			symbolTable['a'] = new DeviceContext('a', 65, new byte[] { 1, 2, 1, 1, 2, 4 });
			symbolTable['b'] = new DeviceContext('b', 66, new byte[] { 1, 2, 1, 4, 2, 1 });
			symbolTable['c'] = new DeviceContext('c', 67, new byte[] { 1, 4, 1, 1, 2, 2 });
			symbolTable['d'] = new DeviceContext('d', 68, new byte[] { 1, 4, 1, 2, 2, 1 });
			symbolTable['e'] = new DeviceContext('e', 69, new byte[] { 1, 1, 2, 2, 1, 4 });
			symbolTable['f'] = new DeviceContext('f', 70, new byte[] { 1, 1, 2, 4, 1, 2 });
			symbolTable['g'] = new DeviceContext('g', 71, new byte[] { 1, 2, 2, 1, 1, 4 });
			symbolTable['h'] = new DeviceContext('h', 72, new byte[] { 1, 2, 2, 4, 1, 1 });
			symbolTable['i'] = new DeviceContext('i', 73, new byte[] { 1, 4, 2, 1, 1, 2 });
			symbolTable['j'] = new DeviceContext('j', 74, new byte[] { 1, 4, 2, 2, 1, 1 });
			symbolTable['k'] = new DeviceContext('k', 75, new byte[] { 2, 4, 1, 2, 1, 1 });
			symbolTable['l'] = new DeviceContext('l', 76, new byte[] { 2, 2, 1, 1, 1, 4 });
			symbolTable['m'] = new DeviceContext('m', 77, new byte[] { 4, 1, 3, 1, 1, 1 });
			symbolTable['n'] = new DeviceContext('n', 78, new byte[] { 2, 4, 1, 1, 1, 2 });
			symbolTable['o'] = new DeviceContext('o', 79, new byte[] { 1, 3, 4, 1, 1, 1 });
			symbolTable['p'] = new DeviceContext('p', 80, new byte[] { 1, 1, 1, 2, 4, 2 });
			symbolTable['q'] = new DeviceContext('q', 81, new byte[] { 1, 2, 1, 1, 4, 2 });
			symbolTable['r'] = new DeviceContext('r', 82, new byte[] { 1, 2, 1, 2, 4, 1 });
			symbolTable['s'] = new DeviceContext('s', 83, new byte[] { 1, 1, 4, 2, 1, 2 });
			symbolTable['t'] = new DeviceContext('t', 84, new byte[] { 1, 2, 4, 1, 1, 2 });
			symbolTable['u'] = new DeviceContext('u', 85, new byte[] { 1, 2, 4, 2, 1, 1 });
			symbolTable['v'] = new DeviceContext('v', 86, new byte[] { 4, 1, 1, 2, 1, 2 });
			symbolTable['w'] = new DeviceContext('w', 87, new byte[] { 4, 2, 1, 1, 1, 2 });
			symbolTable['x'] = new DeviceContext('x', 88, new byte[] { 4, 2, 1, 2, 1, 1 });
			symbolTable['y'] = new DeviceContext('y', 89, new byte[] { 2, 1, 2, 1, 4, 1 });
			symbolTable['z'] = new DeviceContext('z', 90, new byte[] { 2, 1, 4, 1, 2, 1 });
			symbolTable['{'] = new DeviceContext('{', 91, new byte[] { 4, 1, 2, 1, 2, 1 });
			symbolTable['|'] = new DeviceContext('|', 92, new byte[] { 1, 1, 1, 1, 4, 3 });
			symbolTable['}'] = new DeviceContext('}', 93, new byte[] { 1, 1, 1, 3, 4, 1 });
			symbolTable['~'] = new DeviceContext('~', 94, new byte[] { 1, 3, 1, 1, 4, 1 });
			symbolTable['\x007F'] = new DeviceContext('\x007F', 95, new byte[] { 1, 1, 4, 1, 1, 3 });
			// The characters from 'ð' upward are function, shift and switch symbols, and their
			// values do not follow their order in the list. GetDataToEncode in the base class
			// depends on 'ô', 'ü' and 'ú' as the shift, switch to C and switch to A symbols.
			symbolTable['ð'] = new DeviceContext('ð', 102, new byte[] { 4, 1, 1, 1, 3, 1 });
			symbolTable['ñ'] = new DeviceContext('ñ', 97, new byte[] { 4, 1, 1, 1, 1, 3 });
			symbolTable['ò'] = new DeviceContext('ò', 96, new byte[] { 1, 1, 4, 3, 1, 1 });
			symbolTable['ó'] = new DeviceContext('ó', 100, new byte[] { 1, 1, 4, 1, 3, 1 });
			symbolTable['ô'] = new DeviceContext('ô', 98, new byte[] { 4, 1, 1, 3, 1, 1 });
			symbolTable['ü'] = new DeviceContext('ü', 99, new byte[] { 1, 1, 3, 1, 4, 1 });
			symbolTable['ú'] = new DeviceContext('ú', 101, new byte[] { 3, 1, 1, 1, 4, 1 });
			symbolTable['ý'] = new DeviceContext('ý', 104, new byte[] { 2, 1, 1, 2, 1, 4 });
			// The stop symbol has value -1 so that it never matches a checksum value. It has seven
			// widths, since the stop pattern is longer than a data symbol.
			symbolTable['ÿ'] = new DeviceContext('ÿ', -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
		}

		/// <summary>
		/// Returns data to encode.
		/// </summary>
		/// <param name="originalData">Original barcode data.</param>
		/// <returns>Data to encode, unchanged.</returns>
        protected override string GetDataToEncode(string originalData)
		{
			// The data is returned unchanged, so every character must be in this set's table. No
			// set switching or virtual keys are used, unlike in the base class.
			return originalData;
		}
	}

}
