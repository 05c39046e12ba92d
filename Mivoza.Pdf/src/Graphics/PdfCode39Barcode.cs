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
			symbolTable['0'] = new BarcodeSymbol('0', 0, new byte[9] { 1, 1, 1, 3, 3, 1, 3, 1, 1 });
			symbolTable['1'] = new BarcodeSymbol('1', 1, new byte[9] { 3, 1, 1, 3, 1, 1, 1, 1, 3 });
			symbolTable['2'] = new BarcodeSymbol('2', 2, new byte[9] { 1, 1, 3, 3, 1, 1, 1, 1, 3 });
			symbolTable['3'] = new BarcodeSymbol('3', 3, new byte[9] { 3, 1, 3, 3, 1, 1, 1, 1, 1 });
			symbolTable['4'] = new BarcodeSymbol('4', 4, new byte[9] { 1, 1, 1, 3, 3, 1, 1, 1, 3 });
			symbolTable['5'] = new BarcodeSymbol('5', 5, new byte[9] { 3, 1, 1, 3, 3, 1, 1, 1, 1 });
			symbolTable['6'] = new BarcodeSymbol('6', 6, new byte[9] { 1, 1, 3, 3, 3, 1, 1, 1, 1 });
			symbolTable['7'] = new BarcodeSymbol('7', 7, new byte[9] { 1, 1, 1, 3, 1, 1, 3, 1, 3 });
			symbolTable['8'] = new BarcodeSymbol('8', 8, new byte[9] { 3, 1, 1, 3, 1, 1, 3, 1, 1 });
			symbolTable['9'] = new BarcodeSymbol('9', 9, new byte[9] { 1, 1, 3, 3, 1, 1, 3, 1, 1 });
			symbolTable['A'] = new BarcodeSymbol('A', 10, new byte[9] { 3, 1, 1, 1, 1, 3, 1, 1, 3 });
			symbolTable['B'] = new BarcodeSymbol('B', 11, new byte[9] { 1, 1, 3, 1, 1, 3, 1, 1, 3 });
			symbolTable['C'] = new BarcodeSymbol('C', 12, new byte[9] { 3, 1, 3, 1, 1, 3, 1, 1, 1 });
			symbolTable['D'] = new BarcodeSymbol('D', 13, new byte[9] { 1, 1, 1, 1, 3, 3, 1, 1, 3 });
			symbolTable['E'] = new BarcodeSymbol('E', 14, new byte[9] { 3, 1, 1, 1, 3, 3, 1, 1, 1 });
			symbolTable['F'] = new BarcodeSymbol('F', 15, new byte[9] { 1, 1, 3, 1, 3, 3, 1, 1, 1 });
			symbolTable['G'] = new BarcodeSymbol('G', 16, new byte[9] { 1, 1, 1, 1, 1, 3, 3, 1, 3 });
			symbolTable['H'] = new BarcodeSymbol('H', 17, new byte[9] { 3, 1, 1, 1, 1, 3, 3, 1, 1 });
			symbolTable['I'] = new BarcodeSymbol('I', 18, new byte[9] { 1, 1, 3, 1, 1, 3, 3, 1, 1 });
			symbolTable['J'] = new BarcodeSymbol('J', 19, new byte[9] { 1, 1, 1, 1, 3, 3, 3, 1, 1 });
			symbolTable['K'] = new BarcodeSymbol('K', 20, new byte[9] { 3, 1, 1, 1, 1, 1, 1, 3, 3 });
			symbolTable['L'] = new BarcodeSymbol('L', 21, new byte[9] { 1, 1, 3, 1, 1, 1, 1, 3, 3 });
			symbolTable['M'] = new BarcodeSymbol('M', 22, new byte[9] { 3, 1, 3, 1, 1, 1, 1, 3, 1 });
			symbolTable['N'] = new BarcodeSymbol('N', 23, new byte[9] { 1, 1, 1, 1, 3, 1, 1, 3, 3 });
			symbolTable['O'] = new BarcodeSymbol('O', 24, new byte[9] { 3, 1, 1, 1, 3, 1, 1, 3, 1 });
			symbolTable['P'] = new BarcodeSymbol('P', 25, new byte[9] { 1, 1, 3, 1, 3, 1, 1, 3, 1 });
			symbolTable['Q'] = new BarcodeSymbol('Q', 26, new byte[9] { 1, 1, 1, 1, 1, 1, 3, 3, 3 });
			symbolTable['R'] = new BarcodeSymbol('R', 27, new byte[9] { 3, 1, 1, 1, 1, 1, 3, 3, 1 });
			symbolTable['S'] = new BarcodeSymbol('S', 28, new byte[9] { 1, 1, 3, 1, 1, 1, 3, 3, 1 });
			symbolTable['T'] = new BarcodeSymbol('T', 29, new byte[9] { 1, 1, 1, 1, 3, 1, 3, 3, 1 });
			symbolTable['U'] = new BarcodeSymbol('U', 30, new byte[9] { 3, 3, 1, 1, 1, 1, 1, 1, 3 });
			symbolTable['V'] = new BarcodeSymbol('V', 31, new byte[9] { 1, 3, 3, 1, 1, 1, 1, 1, 3 });
			symbolTable['W'] = new BarcodeSymbol('W', 32, new byte[9] { 3, 3, 3, 1, 1, 1, 1, 1, 1 });
			symbolTable['X'] = new BarcodeSymbol('X', 33, new byte[9] { 1, 3, 1, 1, 3, 1, 1, 1, 3 });
			symbolTable['Y'] = new BarcodeSymbol('Y', 34, new byte[9] { 3, 3, 1, 1, 3, 1, 1, 1, 1 });
			symbolTable['Z'] = new BarcodeSymbol('Z', 35, new byte[9] { 1, 3, 3, 1, 3, 1, 1, 1, 1 });
			symbolTable['-'] = new BarcodeSymbol('-', 36, new byte[9] { 1, 3, 1, 1, 1, 1, 3, 1, 3 });
			symbolTable['.'] = new BarcodeSymbol('.', 37, new byte[9] { 3, 3, 1, 1, 1, 1, 3, 1, 1 });
			symbolTable[' '] = new BarcodeSymbol(' ', 38, new byte[9] { 1, 3, 3, 1, 1, 1, 3, 1, 1 });
			symbolTable['$'] = new BarcodeSymbol('$', 39, new byte[9] { 1, 3, 1, 3, 1, 3, 1, 1, 1 });
			symbolTable['/'] = new BarcodeSymbol('/', 40, new byte[9] { 1, 3, 1, 3, 1, 1, 1, 3, 1 });
			symbolTable['+'] = new BarcodeSymbol('+', 41, new byte[9] { 1, 3, 1, 1, 1, 3, 1, 3, 1 });
			symbolTable['%'] = new BarcodeSymbol('%', 42, new byte[9] { 1, 1, 1, 3, 1, 3, 1, 3, 1 });
			symbolTable['*'] = new BarcodeSymbol('*', 0, new byte[9] { 1, 3, 1, 1, 3, 1, 3, 1, 1 });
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
				BarcodeSymbol deviceContext = symbolTable[dataToEncode[i]];
				if (deviceContext != null)
				{
					sum += deviceContext.SymbolValue;
				}
			}
			char symbol = GetSymbolByValue(sum % 43);
			return symbol != 0 ? new char[] { symbol } : null;
		}
	}
}
