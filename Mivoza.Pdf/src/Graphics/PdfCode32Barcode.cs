using System.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents Code32 barcode.
	/// </summary>
	public class PdfCode32Barcode : PdfCode39Barcode
	{
		/// <summary>
		/// These are the base 32 digit characters in ascending value order. A character's index
		/// equals its value, and it must match the value given to the same character in Initialize.
		/// The string has exactly 32 characters, and that length is the radix used in
		/// GetDataToEncode.
		/// </summary>
		string timerSet = "0123456789BCDFGHJKLMNPQRSTUVWXYZ";

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfCode32Barcode"/> class.
		/// </summary>
		public PdfCode32Barcode()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfCode32Barcode"/> class.
		/// </summary>
		/// <param name="data">The data.</param>
		public PdfCode32Barcode(string data)
		{
			this.Data = data;
		}

		/// <summary>
		/// Overridden. Initializes the Code32 object. 
		/// Sets up the default values
		/// </summary>
		protected override void Initialize()
		{
			allowedSymbols = "0123456789";
			startSymbol = '*';
			stopSymbol = '*';
			wideToNarrowRatio = 3;
			// Exactly eight digits are expected. GetCheckSumSymbols reads indexes 0 to 7 without
			// checking, so shorter data throws IndexOutOfRangeException.
			requiredLength = new int[] { 8 };
			showCheckSum = true;
			// Keys are the characters in timerSet, with values equal to their index. The nine
			// elements use 1 for narrow and 3 for wide, matching wideToNarrowRatio. '*' serves as
			// both start and stop.
			symbolTable['0'] = new BarcodeSymbol('0', 0, new byte[0x09] { 1, 1, 1, 3, 3, 1, 3, 1, 1 });
			symbolTable['1'] = new BarcodeSymbol('1', 1, new byte[0x09] { 3, 1, 1, 3, 1, 1, 1, 1, 3 });
			symbolTable['2'] = new BarcodeSymbol('2', 2, new byte[0x09] { 1, 1, 3, 3, 1, 1, 1, 1, 3 });
			symbolTable['3'] = new BarcodeSymbol('3', 3, new byte[0x09] { 3, 1, 3, 3, 1, 1, 1, 1, 1 });
			symbolTable['4'] = new BarcodeSymbol('4', 4, new byte[0x09] { 1, 1, 1, 3, 3, 1, 1, 1, 3 });
			symbolTable['5'] = new BarcodeSymbol('5', 5, new byte[0x09] { 3, 1, 1, 3, 3, 1, 1, 1, 1 });
			symbolTable['6'] = new BarcodeSymbol('6', 6, new byte[0x09] { 1, 1, 3, 3, 3, 1, 1, 1, 1 });
			symbolTable['7'] = new BarcodeSymbol('7', 7, new byte[0x09] { 1, 1, 1, 3, 1, 1, 3, 1, 3 });
			symbolTable['8'] = new BarcodeSymbol('8', 8, new byte[0x09] { 3, 1, 1, 3, 1, 1, 3, 1, 1 });
			symbolTable['9'] = new BarcodeSymbol('9', 9, new byte[0x09] { 1, 1, 3, 3, 1, 1, 3, 1, 1 });
			symbolTable['B'] = new BarcodeSymbol('B', 10, new byte[0x09] { 1, 1, 3, 1, 1, 3, 1, 1, 3 });
			symbolTable['C'] = new BarcodeSymbol('C', 11, new byte[0x09] { 3, 1, 3, 1, 1, 3, 1, 1, 1 });
			symbolTable['D'] = new BarcodeSymbol('D', 12, new byte[0x09] { 1, 1, 1, 1, 3, 3, 1, 1, 3 });
			symbolTable['F'] = new BarcodeSymbol('F', 13, new byte[0x09] { 1, 1, 3, 1, 3, 3, 1, 1, 1 });
			symbolTable['G'] = new BarcodeSymbol('G', 14, new byte[0x09] { 1, 1, 1, 1, 1, 3, 3, 1, 3 });
			symbolTable['H'] = new BarcodeSymbol('H', 15, new byte[0x09] { 3, 1, 1, 1, 1, 3, 3, 1, 1 });
			symbolTable['J'] = new BarcodeSymbol('J', 16, new byte[0x09] { 1, 1, 1, 1, 3, 3, 3, 1, 1 });
			symbolTable['K'] = new BarcodeSymbol('K', 17, new byte[0x09] { 3, 1, 1, 1, 1, 1, 1, 3, 3 });
			symbolTable['L'] = new BarcodeSymbol('L', 18, new byte[0x09] { 1, 1, 3, 1, 1, 1, 1, 3, 3 });
			symbolTable['M'] = new BarcodeSymbol('M', 19, new byte[0x09] { 3, 1, 3, 1, 1, 1, 1, 3, 1 });
			symbolTable['N'] = new BarcodeSymbol('N', 20, new byte[0x09] { 1, 1, 1, 1, 3, 1, 1, 3, 3 });
			symbolTable['P'] = new BarcodeSymbol('P', 21, new byte[0x09] { 1, 1, 3, 1, 3, 1, 1, 3, 1 });
			symbolTable['Q'] = new BarcodeSymbol('Q', 22, new byte[0x09] { 1, 1, 1, 1, 1, 1, 3, 3, 3 });
			symbolTable['R'] = new BarcodeSymbol('R', 23, new byte[0x09] { 3, 1, 1, 1, 1, 1, 3, 3, 1 });
			symbolTable['S'] = new BarcodeSymbol('S', 24, new byte[0x09] { 1, 1, 3, 1, 1, 1, 3, 3, 1 });
			symbolTable['T'] = new BarcodeSymbol('T', 25, new byte[0x09] { 1, 1, 1, 1, 3, 1, 3, 3, 1 });
			symbolTable['U'] = new BarcodeSymbol('U', 26, new byte[0x09] { 3, 3, 1, 1, 1, 1, 1, 1, 3 });
			symbolTable['V'] = new BarcodeSymbol('V', 27, new byte[0x09] { 1, 3, 3, 1, 1, 1, 1, 1, 3 });
			symbolTable['W'] = new BarcodeSymbol('W', 28, new byte[0x09] { 3, 3, 3, 1, 1, 1, 1, 1, 1 });
			symbolTable['X'] = new BarcodeSymbol('X', 29, new byte[0x09] { 1, 3, 1, 1, 3, 1, 1, 1, 3 });
			symbolTable['Y'] = new BarcodeSymbol('Y', 30, new byte[0x09] { 3, 3, 1, 1, 3, 1, 1, 1, 1 });
			symbolTable['Z'] = new BarcodeSymbol('Z', 31, new byte[0x09] { 1, 3, 3, 1, 3, 1, 1, 1, 1 });
			symbolTable['*'] = new BarcodeSymbol('*', 0, new byte[0x09] { 1, 3, 1, 1, 3, 1, 3, 1, 1 });
		}

		/// <summary>
		/// Gets the check sum symbols.
		/// </summary>
		/// <returns></returns>
		protected internal override char[] GetCheckSumSymbols()
		{
			// Digits at even indexes are taken as they are. Digits at odd indexes are doubled, and
			// the two digits of each doubled value are summed. For example, "12345678" gives an
			// odd-position sum of 1+3+5+7 = 16. The doubled values 4, 8, 12 and 16 give
			// 4+8+(1+2)+(1+6) = 22. The total is 38, and 38 % 10 = 8.
			int d1 = (data[0] - '0'),
				d2 = 2 * (data[1] - '0'),
				d3 = (data[2] - '0'),
				d4 = 2 * (data[3] - '0'),
				d5 = (data[4] - '0'),
				d6 = 2 * (data[5] - '0'),
				d7 = (data[6] - '0'),
				d8 = 2 * (data[7] - '0');
			int evenSum = (int)(d2 / 10 + d4 / 10 + d6 / 10 + d8 / 10 + d2 % 10 + d4 % 10 + d6 % 10 + d8 % 10),
				oddSum = (int)d1 + d3 + d5 + d7,
				sum = (evenSum + oddSum) % 10;
			return new char[]
			{
				(char)(sum + '0')
			};
		}

		/// <summary>
		/// Gets the final symbols, which includes control symbols and data, which will be encoded into barcode.
		/// </summary>
		/// <returns></returns>
		protected override string GetBarcodeSymbols()
		{
			string startSymbolStr = startSymbol == '\0' || !showStartStopCharacters ? "" : new string(startSymbol, 1);
			string stopSymbolStr = stopSymbol == '\0' || !showStartStopCharacters ? "" : new string(stopSymbol, 1);
			char[] checkSumChars = null;
			string checkSumCharsStr = "";

			checkSumChars = GetCheckSumSymbols();
			if (checkSumChars != null)
			{
				for (int i = 0; i < checkSumChars.Length; i++)
				{
					checkSumCharsStr += checkSumChars[i];
				}
			}
			return startSymbolStr +
			GetDataToEncode(data
				+ checkSumCharsStr)
				+ stopSymbolStr;
		}

		/// <summary>
		/// Gets the data to encode, by converting the value to base 32
		/// and padding the result with leading "0" to six digits.
		/// </summary>
		/// <param name="originalData">The original data.</param>
		/// <returns></returns>
		protected override string GetDataToEncode(string originalData)
		{
			StringBuilder formatedData = new StringBuilder();
			// Eight digits plus one check digit is at most 999999999, which fits in an int.
			// Parsing throws on non-digit characters or empty input.
			int dataLength = int.Parse(originalData);
			// The loop always yields exactly six base 32 digits, because 32^6 is greater than
			// 999999999. Shorter values are padded with leading "0".
			while (formatedData.Length < 6)
			{
				int remainder = dataLength % timerSet.Length;
				dataLength = dataLength / timerSet.Length;
				// Each remainder is inserted at the front, so the most significant digit comes
				// first. For example, 33 = 1·32 + 1 gives "11", and the method returns "000011".
				formatedData.Insert(0, timerSet[remainder].ToString());
			}
			return formatedData.ToString();
		}

		/// <summary>
		/// Gets the barcode text prefixed with "A".
		/// </summary>
		/// <returns></returns>
		protected override string GetBarcodeText()
		{
			// The prefix is added only to the human-readable text. It is not part of the encoded
			// symbols.
			return "A" + base.GetBarcodeText();
		}
	}
}
