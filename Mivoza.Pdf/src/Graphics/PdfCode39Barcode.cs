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
			previousPropStore['0'] = new DeviceContext('0', 0, new byte[9] { 1, 1, 1, 3, 3, 1, 3, 1, 1 });
			previousPropStore['1'] = new DeviceContext('1', 1, new byte[9] { 3, 1, 1, 3, 1, 1, 1, 1, 3 });
			previousPropStore['2'] = new DeviceContext('2', 2, new byte[9] { 1, 1, 3, 3, 1, 1, 1, 1, 3 });
			previousPropStore['3'] = new DeviceContext('3', 3, new byte[9] { 3, 1, 3, 3, 1, 1, 1, 1, 1 });
			previousPropStore['4'] = new DeviceContext('4', 4, new byte[9] { 1, 1, 1, 3, 3, 1, 1, 1, 3 });
			previousPropStore['5'] = new DeviceContext('5', 5, new byte[9] { 3, 1, 1, 3, 3, 1, 1, 1, 1 });
			previousPropStore['6'] = new DeviceContext('6', 6, new byte[9] { 1, 1, 3, 3, 3, 1, 1, 1, 1 });
			previousPropStore['7'] = new DeviceContext('7', 7, new byte[9] { 1, 1, 1, 3, 1, 1, 3, 1, 3 });
			previousPropStore['8'] = new DeviceContext('8', 8, new byte[9] { 3, 1, 1, 3, 1, 1, 3, 1, 1 });
			previousPropStore['9'] = new DeviceContext('9', 9, new byte[9] { 1, 1, 3, 3, 1, 1, 3, 1, 1 });
			previousPropStore['A'] = new DeviceContext('A', 10, new byte[9] { 3, 1, 1, 1, 1, 3, 1, 1, 3 });
			previousPropStore['B'] = new DeviceContext('B', 11, new byte[9] { 1, 1, 3, 1, 1, 3, 1, 1, 3 });
			previousPropStore['C'] = new DeviceContext('C', 12, new byte[9] { 3, 1, 3, 1, 1, 3, 1, 1, 1 });
			previousPropStore['D'] = new DeviceContext('D', 13, new byte[9] { 1, 1, 1, 1, 3, 3, 1, 1, 3 });
			previousPropStore['E'] = new DeviceContext('E', 14, new byte[9] { 3, 1, 1, 1, 3, 3, 1, 1, 1 });
			previousPropStore['F'] = new DeviceContext('F', 15, new byte[9] { 1, 1, 3, 1, 3, 3, 1, 1, 1 });
			previousPropStore['G'] = new DeviceContext('G', 16, new byte[9] { 1, 1, 1, 1, 1, 3, 3, 1, 3 });
			previousPropStore['H'] = new DeviceContext('H', 17, new byte[9] { 3, 1, 1, 1, 1, 3, 3, 1, 1 });
			previousPropStore['I'] = new DeviceContext('I', 18, new byte[9] { 1, 1, 3, 1, 1, 3, 3, 1, 1 });
			previousPropStore['J'] = new DeviceContext('J', 19, new byte[9] { 1, 1, 1, 1, 3, 3, 3, 1, 1 });
			previousPropStore['K'] = new DeviceContext('K', 20, new byte[9] { 3, 1, 1, 1, 1, 1, 1, 3, 3 });
			previousPropStore['L'] = new DeviceContext('L', 21, new byte[9] { 1, 1, 3, 1, 1, 1, 1, 3, 3 });
			previousPropStore['M'] = new DeviceContext('M', 22, new byte[9] { 3, 1, 3, 1, 1, 1, 1, 3, 1 });
			previousPropStore['N'] = new DeviceContext('N', 23, new byte[9] { 1, 1, 1, 1, 3, 1, 1, 3, 3 });
			previousPropStore['O'] = new DeviceContext('O', 24, new byte[9] { 3, 1, 1, 1, 3, 1, 1, 3, 1 });
			previousPropStore['P'] = new DeviceContext('P', 25, new byte[9] { 1, 1, 3, 1, 3, 1, 1, 3, 1 });
			previousPropStore['Q'] = new DeviceContext('Q', 26, new byte[9] { 1, 1, 1, 1, 1, 1, 3, 3, 3 });
			previousPropStore['R'] = new DeviceContext('R', 27, new byte[9] { 3, 1, 1, 1, 1, 1, 3, 3, 1 });
			previousPropStore['S'] = new DeviceContext('S', 28, new byte[9] { 1, 1, 3, 1, 1, 1, 3, 3, 1 });
			previousPropStore['T'] = new DeviceContext('T', 29, new byte[9] { 1, 1, 1, 1, 3, 1, 3, 3, 1 });
			previousPropStore['U'] = new DeviceContext('U', 30, new byte[9] { 3, 3, 1, 1, 1, 1, 1, 1, 3 });
			previousPropStore['V'] = new DeviceContext('V', 31, new byte[9] { 1, 3, 3, 1, 1, 1, 1, 1, 3 });
			previousPropStore['W'] = new DeviceContext('W', 32, new byte[9] { 3, 3, 3, 1, 1, 1, 1, 1, 1 });
			previousPropStore['X'] = new DeviceContext('X', 33, new byte[9] { 1, 3, 1, 1, 3, 1, 1, 1, 3 });
			previousPropStore['Y'] = new DeviceContext('Y', 34, new byte[9] { 3, 3, 1, 1, 3, 1, 1, 1, 1 });
			previousPropStore['Z'] = new DeviceContext('Z', 35, new byte[9] { 1, 3, 3, 1, 3, 1, 1, 1, 1 });
			previousPropStore['-'] = new DeviceContext('-', 36, new byte[9] { 1, 3, 1, 1, 1, 1, 3, 1, 3 });
			previousPropStore['.'] = new DeviceContext('.', 37, new byte[9] { 3, 3, 1, 1, 1, 1, 3, 1, 1 });
			previousPropStore[' '] = new DeviceContext(' ', 38, new byte[9] { 1, 3, 3, 1, 1, 1, 3, 1, 1 });
			previousPropStore['$'] = new DeviceContext('$', 39, new byte[9] { 1, 3, 1, 3, 1, 3, 1, 1, 1 });
			previousPropStore['/'] = new DeviceContext('/', 40, new byte[9] { 1, 3, 1, 3, 1, 1, 1, 3, 1 });
			previousPropStore['+'] = new DeviceContext('+', 41, new byte[9] { 1, 3, 1, 1, 1, 3, 1, 3, 1 });
			previousPropStore['%'] = new DeviceContext('%', 42, new byte[9] { 1, 1, 1, 3, 1, 3, 1, 3, 1 });
			previousPropStore['*'] = new DeviceContext('*', 0, new byte[9] { 1, 3, 1, 1, 3, 1, 3, 1, 1 });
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
				DeviceContext deviceContext = previousPropStore[dataToEncode[i]];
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
