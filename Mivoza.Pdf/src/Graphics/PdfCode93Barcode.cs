using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// The Code 93 barcode is based on a 47 character set (0-9 digits, A-Z capital letters, and 7 special characters (-, ., space, $, /, +, %)) that is 
	/// contained with the Code 93 barcode by invoking an extended mode.
	/// When the Code 93 barcode symbol is invoked in the extended mode, the Code 93 barcode uses a 43 character set (0-9 digits, A-Z capital letters and 7 special characters (-, ., *, $, /, +, %). 
	/// The additional 128 ASCII characters are encoded with a combination of these 43 characters together in two shifts.
	/// When printing the Code 93 barcode symbol, both the start and stop characters must be present.
	/// </summary>
	public class PdfCode93Barcode : Pdf1DBarcode
	{
		/// <summary>
		/// Initializes new instance of <see cref="PdfCode93Barcode" /> class.
		/// </summary>
		public PdfCode93Barcode()
			: base()
		{
		}

		/// <summary>
		/// Initializes new instance of <see cref="PdfCode93Barcode" /> class.
		/// </summary>
		/// <param name="data">The data to encode.</param>
		public PdfCode93Barcode(string data)
			: this()
		{
			Data = data;
		}

		/// <summary>
		/// Override to initialize device dependant states.
		/// </summary>
		protected override void Initialize()
		{
			// The start symbol '*' and the stop symbol U+00FF have value 0 in the table below.
			// Their values are never used, because the checksum only runs over the encoded data.
			startSymbol = '*';
			// The stop pattern has seven elements, one more than a data symbol, so it ends the
			// symbol with an extra bar.
			stopSymbol = '\u00ff';
			allowedSymbols = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";
			enableCheckSum = true;
			// Code 93 symbols are drawn with no gap between them, unlike Code 39.
			intercharacterGapSize = 0d;
			// Each pattern lists element widths in modules, starting with a bar and then
			// alternating. The second argument is the symbol's checksum value, from 0 to 46.
			symbolTable['0'] = new BarcodeSymbol('0', 0, new byte[6] { 1, 3, 1, 1, 1, 2 });
			symbolTable['1'] = new BarcodeSymbol('1', 1, new byte[6] { 1, 1, 1, 2, 1, 3 });
			symbolTable['2'] = new BarcodeSymbol('2', 2, new byte[6] { 1, 1, 1, 3, 1, 2 });
			symbolTable['3'] = new BarcodeSymbol('3', 3, new byte[6] { 1, 1, 1, 4, 1, 1 });
			symbolTable['4'] = new BarcodeSymbol('4', 4, new byte[6] { 1, 2, 1, 1, 1, 3 });
			symbolTable['5'] = new BarcodeSymbol('5', 5, new byte[6] { 1, 2, 1, 2, 1, 2 });
			symbolTable['6'] = new BarcodeSymbol('6', 6, new byte[6] { 1, 2, 1, 3, 1, 1 });
			symbolTable['7'] = new BarcodeSymbol('7', 7, new byte[6] { 1, 1, 1, 1, 1, 4 });
			symbolTable['8'] = new BarcodeSymbol('8', 8, new byte[6] { 1, 3, 1, 2, 1, 1 });
			symbolTable['9'] = new BarcodeSymbol('9', 9, new byte[6] { 1, 4, 1, 1, 1, 1 });
			symbolTable['A'] = new BarcodeSymbol('A', 10, new byte[6] { 2, 1, 1, 1, 1, 3 });
			symbolTable['B'] = new BarcodeSymbol('B', 11, new byte[6] { 2, 1, 1, 2, 1, 2 });
			symbolTable['C'] = new BarcodeSymbol('C', 12, new byte[6] { 2, 1, 1, 3, 1, 1 });
			symbolTable['D'] = new BarcodeSymbol('D', 13, new byte[6] { 2, 2, 1, 1, 1, 2 });
			symbolTable['E'] = new BarcodeSymbol('E', 14, new byte[6] { 2, 2, 1, 2, 1, 1 });
			symbolTable['F'] = new BarcodeSymbol('F', 15, new byte[6] { 2, 3, 1, 1, 1, 1 });
			symbolTable['G'] = new BarcodeSymbol('G', 16, new byte[6] { 1, 1, 2, 1, 1, 3 });
			symbolTable['H'] = new BarcodeSymbol('H', 17, new byte[6] { 1, 1, 2, 2, 1, 2 });
			symbolTable['I'] = new BarcodeSymbol('I', 18, new byte[6] { 1, 1, 2, 3, 1, 1 });
			symbolTable['J'] = new BarcodeSymbol('J', 19, new byte[6] { 1, 2, 2, 1, 1, 2 });
			symbolTable['K'] = new BarcodeSymbol('K', 20, new byte[6] { 1, 3, 2, 1, 1, 1 });
			symbolTable['L'] = new BarcodeSymbol('L', 21, new byte[6] { 1, 1, 1, 1, 2, 3 });
			symbolTable['M'] = new BarcodeSymbol('M', 22, new byte[6] { 1, 1, 1, 2, 2, 2 });
			symbolTable['N'] = new BarcodeSymbol('N', 23, new byte[6] { 1, 1, 1, 3, 2, 1 });
			symbolTable['O'] = new BarcodeSymbol('O', 24, new byte[6] { 1, 2, 1, 1, 2, 2 });
			symbolTable['P'] = new BarcodeSymbol('P', 25, new byte[6] { 1, 3, 1, 1, 2, 1 });
			symbolTable['Q'] = new BarcodeSymbol('Q', 26, new byte[6] { 2, 1, 2, 1, 1, 2 });
			symbolTable['R'] = new BarcodeSymbol('R', 27, new byte[6] { 2, 1, 2, 2, 1, 1 });
			symbolTable['S'] = new BarcodeSymbol('S', 28, new byte[6] { 2, 1, 1, 1, 2, 2 });
			symbolTable['T'] = new BarcodeSymbol('T', 29, new byte[6] { 2, 1, 1, 2, 2, 1 });
			symbolTable['U'] = new BarcodeSymbol('U', 30, new byte[6] { 2, 2, 1, 1, 2, 1 });
			symbolTable['V'] = new BarcodeSymbol('V', 31, new byte[6] { 2, 2, 2, 1, 1, 1 });
			symbolTable['W'] = new BarcodeSymbol('W', 32, new byte[6] { 1, 1, 2, 1, 2, 2 });
			symbolTable['X'] = new BarcodeSymbol('X', 33, new byte[6] { 1, 1, 2, 2, 2, 1 });
			symbolTable['Y'] = new BarcodeSymbol('Y', 34, new byte[6] { 1, 2, 2, 1, 2, 1 });
			symbolTable['Z'] = new BarcodeSymbol('Z', 35, new byte[6] { 1, 2, 3, 1, 1, 1 });
			symbolTable['-'] = new BarcodeSymbol('-', 36, new byte[6] { 1, 2, 1, 1, 3, 1 });
			symbolTable['.'] = new BarcodeSymbol('.', 37, new byte[6] { 3, 1, 1, 1, 1, 2 });
			symbolTable[' '] = new BarcodeSymbol(' ', 38, new byte[6] { 3, 1, 1, 2, 1, 1 });
			symbolTable['$'] = new BarcodeSymbol('$', 39, new byte[6] { 3, 2, 1, 1, 1, 1 });
			symbolTable['/'] = new BarcodeSymbol('/', 40, new byte[6] { 1, 1, 2, 1, 3, 1 });
			symbolTable['+'] = new BarcodeSymbol('+', 41, new byte[6] { 1, 1, 3, 1, 2, 1 });
			symbolTable['%'] = new BarcodeSymbol('%', 42, new byte[6] { 2, 1, 1, 1, 3, 1 });
			symbolTable['*'] = new BarcodeSymbol('*', 0, new byte[6] { 1, 1, 1, 1, 4, 1 });
			symbolTable['ÿ'] = new BarcodeSymbol('ÿ', 0, new byte[7] { 1, 1, 1, 1, 4, 1, 1 });
			// The values 43 to 46 belong to characters that are not in allowedSymbols. They are
			// still needed so that checksum results from 43 to 46 map to a symbol.
			symbolTable['û'] = new BarcodeSymbol('û', 43, new byte[6] { 1, 2, 1, 2, 2, 1 });
			symbolTable['ü'] = new BarcodeSymbol('ü', 44, new byte[6] { 3, 1, 2, 1, 1, 1 });
			symbolTable['ý'] = new BarcodeSymbol('ý', 45, new byte[6] { 3, 1, 1, 1, 2, 1 });
			symbolTable['þ'] = new BarcodeSymbol('þ', 46, new byte[6] { 1, 2, 2, 2, 1, 1 });
		}

		/// <summary>
		/// Override to get checksum symbols.
		/// </summary>
		/// <returns>The two checksum symbols, or null when the checksum is disabled.</returns>
		protected internal override char[] GetCheckSumSymbols()
		{
			if (enableCheckSum)
			{
				char[] checkSums = new char[2];
				int sum = 0;
				// The checksum is computed over the encoded form, not the raw Data. For Code 93
				// the two are the same unless a subclass overrides GetDataToEncode.
				string dataToEncode = GetDataToEncode(data);
				int length = dataToEncode.Length;
				int i;
				for (i = 0; i < length; i++)
				{
					// Weights run 1, 2, 3, and so on from the rightmost symbol and wrap after 20.
					// With 21 symbols, the leftmost one gets weight 21 % 20 = 1.
					int weight = (length - i) % 20;
					if (weight == 0)
					{
						weight = 20;
					}
					// Every character that passed allowedSymbols has an entry here, so the value
					// lookup always succeeds for valid data.
					BarcodeSymbol deviceContext = symbolTable[dataToEncode[i]];
					if (deviceContext != null)
					{
						sum += deviceContext.SymbolValue * weight;
					}
				}
				// Example for "AB" (A=10, B=11): 10*2 + 11*1 = 31, and 31 % 47 = 31, which is 'V'.
				sum %= 47;
				char symbolByValue = GetSymbolByValue(sum);
				// If no symbol is returned for the value, the first slot stays '\0'. The second
				// checksum is then computed without that symbol.
				if (symbolByValue != 0)
				{
					checkSums[0] = symbolByValue;
					// The first check symbol takes part in the second checksum, so the two
					// calculations must run in this order.
					dataToEncode += symbolByValue;
				}
				sum = 0;
				length = dataToEncode.Length;
				for (i = 0; i < length; i++)
				{
					// Same scheme as the first checksum, but the weights wrap after 15.
					int weight = (length - i) % 15;
					if (weight == 0)
					{
						weight = 15;
					}
					BarcodeSymbol deviceContext = symbolTable[dataToEncode[i]];
					if (deviceContext != null)
					{
						sum += deviceContext.SymbolValue * weight;
					}
				}
				// Continuing the example, "ABV" gives 10*3 + 11*2 + 31*1 = 83, and 83 % 47 = 36,
				// which is '-'. So the symbol reads "AB" + "V-" + stop.
				sum %= 47;
				char symbolByValue2 = GetSymbolByValue(sum);
				if (symbolByValue2 != 0)
				{
					checkSums[1] = symbolByValue2;
				}
				// The array always has length 2 and is in output order: the first checksum, then
				// the second.
				return checkSums;
			}
			// With the checksum disabled, null is returned rather than an empty array.
			return null;
		}
	}
}
