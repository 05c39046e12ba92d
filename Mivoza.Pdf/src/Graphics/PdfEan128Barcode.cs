using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the EAN-128 barcode element that can be drawn using <see cref="PdfGraphics"/>.
	/// </summary>
	public
#if !Mivoza4Barcode
		class
#else
		partial class
#endif
		PdfEan128Barcode : PdfCode128Barcode
	{
		private string categoryEnabled;

		/// <summary>
		/// Creates instance of the <see cref="PdfEan128Barcode"/> class.
		/// </summary>
		public PdfEan128Barcode()
			: base()
		{
			isMixedBarcode = false;
		}

		/// <summary>
		/// Creates instance of the <see cref="PdfEan128Barcode"/> class.
		/// </summary>
		/// <param name="data">The text to encode in the barcode.</param>
		public PdfEan128Barcode(string data)
			: base(data)
		{
			isMixedBarcode = false;
		}

		/// <summary>
		/// Gets or sets the Application Identifier of the EAN-128 barcode specifically.
		/// </summary>
		public string ApplicationIdentifier
		{
			get
			{
				return categoryEnabled;
			}
			set
			{
				categoryEnabled = value;
			}
		}

		/// <inheritdoc />
		protected override void Initialize()
		{
			base.Initialize();
			startSymbol = '\xFD';
			allowedSymbols = " !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\x7Fðñòóô";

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
			symbolTable['\x7F'] = new DeviceContext('\x7F', 95, new byte[] { 1, 1, 4, 1, 1, 3 });
			symbolTable['ð'] = new DeviceContext('ð', 102, new byte[] { 4, 1, 1, 1, 3, 1 });
			symbolTable['ñ'] = new DeviceContext('ñ', 97, new byte[] { 4, 1, 1, 1, 1, 3 });
			symbolTable['ò'] = new DeviceContext('ò', 96, new byte[] { 1, 1, 4, 3, 1, 1 });
			symbolTable['ó'] = new DeviceContext('ó', 100, new byte[] { 1, 1, 4, 1, 3, 1 });
			symbolTable['ô'] = new DeviceContext('ô', 98, new byte[] { 4, 1, 1, 3, 1, 1 });
			symbolTable['õ'] = new DeviceContext('õ', 99, new byte[] { 1, 1, 3, 1, 4, 1 });
			symbolTable['ö'] = new DeviceContext('ö', 101, new byte[] { 3, 1, 1, 1, 4, 1 });
			symbolTable['ý'] = new DeviceContext('ý', 104, new byte[] { 2, 1, 1, 2, 1, 4 });
			symbolTable['\xFF'] = new DeviceContext('\xFF', -1, new byte[] { 2, 3, 3, 1, 1, 1, 2 });
		}

		/// <inheritdoc />
		protected override string GetDataToEncode(string originalData)
		{
			string ai = "ð";
			return ai + categoryEnabled + originalData;
		}

		/// <inheritdoc />
		protected override string GetBarcodeText()
		{
			string checkSum = "";

			if (showCheckSum)
			{
				var chksum = GetCheckSumSymbols();
				if (chksum != null)
				{
					checkSum = new string(chksum[0], 1);
				}
			}

			return $"({categoryEnabled}){data}{checkSum}";
		}

		/// <inheritdoc />
		protected override string GetBarcodeSymbols()
		{
			string startPattern = startSymbol == '\0' || !showStartStopCharacters ? "" : new string(startSymbol, 1);
			string stopPattern = stopSymbol == '\0' || !showStartStopCharacters ? "" : new string(stopSymbol, 1);
			string chksum = new string(GetCheckSumSymbols()[0], 1);
			return startPattern + GetDataToEncode(data + chksum) + stopPattern;
		}
	}
}
