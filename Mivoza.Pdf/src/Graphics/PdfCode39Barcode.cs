using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Code 39 barcode: digits, upper-case letters, space and - . $ / + %, framed by '*'. Each
	/// symbol has five bars and four spaces, three of them wide; symbols are separated by a narrow
	/// gap. The modulo 43 check symbol is optional.
	/// </summary>
	public class PdfCode39Barcode : Pdf1DBarcode
	{
		/// <summary>
		/// Width of a wide element in narrow ones; the patterns below are written for 3.
		/// </summary>
		protected double wideToNarrowRatio;

		/// <summary>
		/// Initializes new instance of <see cref="PdfCode39Barcode" /> class.
		/// </summary>
		public PdfCode39Barcode()
			: base()
		{
		}

		/// <summary>
		/// Initializes new instance of <see cref="PdfCode39Barcode" /> class with the data to encode.
		/// </summary>
		public PdfCode39Barcode(string data)
			: this()
		{
			Data = data;
		}

		protected override void Initialize()
		{
			startSymbol = '*';
			stopSymbol = '*';
			allowedSymbols = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";
			wideToNarrowRatio = 3;
			enableCheckSum = false;
			// Element widths in modules (1 narrow, 3 wide), bar first; the second argument is the
			// symbol's value for the modulo 43 check.
			symbolTable['0'] = new DeviceContext('0', 0, new byte[9] { 1, 1, 1, 3, 3, 1, 3, 1, 1 });
			symbolTable['1'] = new DeviceContext('1', 1, new byte[9] { 3, 1, 1, 3, 1, 1, 1, 1, 3 });
			symbolTable['2'] = new DeviceContext('2', 2, new byte[9] { 1, 1, 3, 3, 1, 1, 1, 1, 3 });
			symbolTable['3'] = new DeviceContext('3', 3, new byte[9] { 3, 1, 3, 3, 1, 1, 1, 1, 1 });
			symbolTable['4'] = new DeviceContext('4', 4, new byte[9] { 1, 1, 1, 3, 3, 1, 1, 1, 3 });
			symbolTable['5'] = new DeviceContext('5', 5, new byte[9] { 3, 1, 1, 3, 3, 1, 1, 1, 1 });
			symbolTable['6'] = new DeviceContext('6', 6, new byte[9] { 1, 1, 3, 3, 3, 1, 1, 1, 1 });
			symbolTable['7'] = new DeviceContext('7', 7, new byte[9] { 1, 1, 1, 3, 1, 1, 3, 1, 3 });
			symbolTable['8'] = new DeviceContext('8', 8, new byte[9] { 3, 1, 1, 3, 1, 1, 3, 1, 1 });
			symbolTable['9'] = new DeviceContext('9', 9, new byte[9] { 1, 1, 3, 3, 1, 1, 3, 1, 1 });
			symbolTable['A'] = new DeviceContext('A', 10, new byte[9] { 3, 1, 1, 1, 1, 3, 1, 1, 3 });
			symbolTable['B'] = new DeviceContext('B', 11, new byte[9] { 1, 1, 3, 1, 1, 3, 1, 1, 3 });
			symbolTable['C'] = new DeviceContext('C', 12, new byte[9] { 3, 1, 3, 1, 1, 3, 1, 1, 1 });
			symbolTable['D'] = new DeviceContext('D', 13, new byte[9] { 1, 1, 1, 1, 3, 3, 1, 1, 3 });
			symbolTable['E'] = new DeviceContext('E', 14, new byte[9] { 3, 1, 1, 1, 3, 3, 1, 1, 1 });
			symbolTable['F'] = new DeviceContext('F', 15, new byte[9] { 1, 1, 3, 1, 3, 3, 1, 1, 1 });
			symbolTable['G'] = new DeviceContext('G', 16, new byte[9] { 1, 1, 1, 1, 1, 3, 3, 1, 3 });
			symbolTable['H'] = new DeviceContext('H', 17, new byte[9] { 3, 1, 1, 1, 1, 3, 3, 1, 1 });
			symbolTable['I'] = new DeviceContext('I', 18, new byte[9] { 1, 1, 3, 1, 1, 3, 3, 1, 1 });
			symbolTable['J'] = new DeviceContext('J', 19, new byte[9] { 1, 1, 1, 1, 3, 3, 3, 1, 1 });
			symbolTable['K'] = new DeviceContext('K', 20, new byte[9] { 3, 1, 1, 1, 1, 1, 1, 3, 3 });
			symbolTable['L'] = new DeviceContext('L', 21, new byte[9] { 1, 1, 3, 1, 1, 1, 1, 3, 3 });
			symbolTable['M'] = new DeviceContext('M', 22, new byte[9] { 3, 1, 3, 1, 1, 1, 1, 3, 1 });
			symbolTable['N'] = new DeviceContext('N', 23, new byte[9] { 1, 1, 1, 1, 3, 1, 1, 3, 3 });
			symbolTable['O'] = new DeviceContext('O', 24, new byte[9] { 3, 1, 1, 1, 3, 1, 1, 3, 1 });
			symbolTable['P'] = new DeviceContext('P', 25, new byte[9] { 1, 1, 3, 1, 3, 1, 1, 3, 1 });
			symbolTable['Q'] = new DeviceContext('Q', 26, new byte[9] { 1, 1, 1, 1, 1, 1, 3, 3, 3 });
			symbolTable['R'] = new DeviceContext('R', 27, new byte[9] { 3, 1, 1, 1, 1, 1, 3, 3, 1 });
			symbolTable['S'] = new DeviceContext('S', 28, new byte[9] { 1, 1, 3, 1, 1, 1, 3, 3, 1 });
			symbolTable['T'] = new DeviceContext('T', 29, new byte[9] { 1, 1, 1, 1, 3, 1, 3, 3, 1 });
			symbolTable['U'] = new DeviceContext('U', 30, new byte[9] { 3, 3, 1, 1, 1, 1, 1, 1, 3 });
			symbolTable['V'] = new DeviceContext('V', 31, new byte[9] { 1, 3, 3, 1, 1, 1, 1, 1, 3 });
			symbolTable['W'] = new DeviceContext('W', 32, new byte[9] { 3, 3, 3, 1, 1, 1, 1, 1, 1 });
			symbolTable['X'] = new DeviceContext('X', 33, new byte[9] { 1, 3, 1, 1, 3, 1, 1, 1, 3 });
			symbolTable['Y'] = new DeviceContext('Y', 34, new byte[9] { 3, 3, 1, 1, 3, 1, 1, 1, 1 });
			symbolTable['Z'] = new DeviceContext('Z', 35, new byte[9] { 1, 3, 3, 1, 3, 1, 1, 1, 1 });
			symbolTable['-'] = new DeviceContext('-', 36, new byte[9] { 1, 3, 1, 1, 1, 1, 3, 1, 3 });
			symbolTable['.'] = new DeviceContext('.', 37, new byte[9] { 3, 3, 1, 1, 1, 1, 3, 1, 1 });
			symbolTable[' '] = new DeviceContext(' ', 38, new byte[9] { 1, 3, 3, 1, 1, 1, 3, 1, 1 });
			symbolTable['$'] = new DeviceContext('$', 39, new byte[9] { 1, 3, 1, 3, 1, 3, 1, 1, 1 });
			symbolTable['/'] = new DeviceContext('/', 40, new byte[9] { 1, 3, 1, 3, 1, 1, 1, 3, 1 });
			symbolTable['+'] = new DeviceContext('+', 41, new byte[9] { 1, 3, 1, 1, 1, 3, 1, 3, 1 });
			symbolTable['%'] = new DeviceContext('%', 42, new byte[9] { 1, 1, 1, 3, 1, 3, 1, 3, 1 });
			symbolTable['*'] = new DeviceContext('*', 0, new byte[9] { 1, 3, 1, 1, 3, 1, 3, 1, 1 });
		}

		/// <summary>
		/// The modulo 43 check symbol: the sum of the symbol values of the encoded data.
		/// </summary>
		protected internal override char[] GetCheckSumSymbols()
		{
			if (!enableCheckSum)
			{
				return null;
			}
			string dataToEncode = GetDataToEncode(data);
			int sum = 0;
			for (int i = 0; i < dataToEncode.Length; i++)
			{
				DeviceContext deviceContext = symbolTable[dataToEncode[i]];
				if (deviceContext != null)
				{
					sum += deviceContext.DisposeSymbol;
				}
			}
			char symbol = GetSymbolByValue(sum % 43);
			return symbol != 0 ? new char[] { symbol } : null;
		}
	}
}
