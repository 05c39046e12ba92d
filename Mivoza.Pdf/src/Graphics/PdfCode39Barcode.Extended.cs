/*
 * Lets a Code 39 barcode carry all 128 ASCII codes by rewriting each input character into one or
 * two characters from the plain Code 39 set before the inherited encoder draws it. Initialize
 * widens the accepted symbols and builds a lookup table that maps every ASCII code to its
 * replacement sequence. GetDataToEncode walks the input and concatenates those sequences, so it
 * depends on Initialize having filled the table first. Digits, uppercase letters and space pass
 * through unchanged, and every other code becomes a shift character ('$', '%', '/' or '+')
 * followed by an uppercase letter.
 */
using System.Collections.Generic;
using System.Text;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// The Code 39 Extended barcode presents characters using a patterns of five bars and bars and four spaces. 
	/// All character patterns are followed by an interchracter gap, which is a narrow space.
	/// The Code 39 barcode includes space for 43 different symbols, 128 ASCII characters, including numerics, uppercase letters, dollar sign, 
	/// period, forward slash, space, minus sign, plus sign, percent sign and non-alphanumeric ASCII characters.
	/// </summary>
	public class PdfCode39ExtendedBarcode : PdfCode39Barcode
	{
		/// <summary>
		/// Maps each ASCII code from 0 to 127 to the one- or two-character Code 39 sequence that
		/// stands for it. It is null until Initialize runs and is read only by GetDataToEncode.
		/// </summary>
		Dictionary<char, char[]> categoryList;

		/// <summary>
		/// Initializes new instance of <see cref="PdfCode39ExtendedBarcode" /> class.
		/// </summary>
		public PdfCode39ExtendedBarcode()
			: base()
		{
		}

		/// <summary>
		/// Initializes new instance of <see cref="PdfCode39ExtendedBarcode" /> class.
		/// </summary>
		/// <param name="data">The data to encode</param>
		public PdfCode39ExtendedBarcode(string data)
			: base(data)
		{
		}

		/// <summary>
		/// Override to initialize device dependant states.
		/// </summary>
		protected override void Initialize()
		{
			// The base runs first, so the assignments below replace any value it set for
			// allowedSymbols and leave its other state in place.
			base.Initialize();
			// Accepts every character from code 0 through code 127, which matches the keys of the
			// table built next.
			allowedSymbols = "\u0000\u0001\u0002\u0003\u0004\u0005\u0006\u0007\b\t\n\u000b\f\r\u000e\u000f\u0010\u0011\u0012\u0013\u0014\u0015\u0016\u0017\u0018\u0019\u001a\u001b\u001c\u001d\u001e\u001f !\"#$%&\'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\u007f";
			// A new dictionary is made on each call, so calling Initialize again rebuilds the
			// table rather than adding to it.
			categoryList = new Dictionary<char, char[]>();
			categoryList['\u0000'] = new char[2] { '%', 'U' };
			categoryList['\u0001'] = new char[2] { '$', 'A' };
			categoryList['\u0002'] = new char[2] { '$', 'B' };
			categoryList['\u0003'] = new char[2] { '$', 'C' };
			categoryList['\u0004'] = new char[2] { '$', 'D' };
			categoryList['\u0005'] = new char[2] { '$', 'E' };
			categoryList['\u0006'] = new char[2] { '$', 'F' };
			categoryList['\u0007'] = new char[2] { '$', 'G' };
			categoryList['\u0008'] = new char[2] { '$', 'H' };
			categoryList['\u0009'] = new char[2] { '$', 'I' };
			categoryList['\u000a'] = new char[2] { '$', 'J' };
			categoryList['\u000b'] = new char[2] { '$', 'K' };
			categoryList['\u000c'] = new char[2] { '$', 'L' };
			categoryList['\u000d'] = new char[2] { '$', 'M' };
			categoryList['\u000e'] = new char[2] { '$', 'N' };
			categoryList['\u000f'] = new char[2] { '$', 'O' };
			categoryList['\u0010'] = new char[2] { '$', 'P' };
			categoryList['\u0011'] = new char[2] { '$', 'Q' };
			categoryList['\u0012'] = new char[2] { '$', 'R' };
			categoryList['\u0013'] = new char[2] { '$', 'S' };
			categoryList['\u0014'] = new char[2] { '$', 'T' };
			categoryList['\u0015'] = new char[2] { '$', 'U' };
			categoryList['\u0016'] = new char[2] { '$', 'V' };
			categoryList['\u0017'] = new char[2] { '$', 'W' };
			categoryList['\u0018'] = new char[2] { '$', 'X' };
			categoryList['\u0019'] = new char[2] { '$', 'Y' };
			categoryList['\u001a'] = new char[2] { '$', 'Z' };
			categoryList['\u001b'] = new char[2] { '%', 'A' };
			categoryList['\u001c'] = new char[2] { '%', 'B' };
			categoryList['\u001d'] = new char[2] { '%', 'C' };
			categoryList['\u001e'] = new char[2] { '%', 'D' };
			categoryList['\u001f'] = new char[2] { '%', 'E' };
			// Space keeps its own Code 39 symbol, so it maps to a single character.
			categoryList[' '] = new char[1] { ' ' };
			// Most punctuation from '!' to '/' uses '/' with 'A' to 'O', for example '#' becomes
			// "/C". The same prefix also covers ':' with "/Z".
			categoryList['!'] = new char[2] { '/', 'A' };
			categoryList['"'] = new char[2] { '/', 'B' };
			categoryList['#'] = new char[2] { '/', 'C' };
			categoryList['$'] = new char[2] { '/', 'D' };
			categoryList['%'] = new char[2] { '/', 'E' };
			categoryList['&'] = new char[2] { '/', 'F' };
			categoryList['\''] = new char[2] { '/', 'G' };
			categoryList['('] = new char[2] { '/', 'H' };
			categoryList[')'] = new char[2] { '/', 'I' };
			categoryList['*'] = new char[2] { '/', 'J' };
			categoryList['+'] = new char[2] { '/', 'K' };
			categoryList[','] = new char[2] { '/', 'L' };
			categoryList['-'] = new char[2] { '/', 'M' };
			categoryList['.'] = new char[2] { '/', 'N' };
			categoryList['/'] = new char[2] { '/', 'O' };
			// Digits map to themselves and cost one symbol each, unlike the two-symbol shifted
			// codes.
			categoryList['0'] = new char[1] { '0' };
			categoryList['1'] = new char[1] { '1' };
			categoryList['2'] = new char[1] { '2' };
			categoryList['3'] = new char[1] { '3' };
			categoryList['4'] = new char[1] { '4' };
			categoryList['5'] = new char[1] { '5' };
			categoryList['6'] = new char[1] { '6' };
			categoryList['7'] = new char[1] { '7' };
			categoryList['8'] = new char[1] { '8' };
			categoryList['9'] = new char[1] { '9' };
			categoryList[':'] = new char[2] { '/', 'Z' };
			// The remaining punctuation and code 127 use '%' with letters 'F' to 'W', for example
			// '@' becomes "%V" and '`' becomes "%W".
			categoryList[';'] = new char[2] { '%', 'F' };
			categoryList['<'] = new char[2] { '%', 'G' };
			categoryList['='] = new char[2] { '%', 'H' };
			categoryList['>'] = new char[2] { '%', 'I' };
			categoryList['?'] = new char[2] { '%', 'J' };
			categoryList['@'] = new char[2] { '%', 'V' };
			categoryList['A'] = new char[1] { 'A' };
			categoryList['B'] = new char[1] { 'B' };
			categoryList['C'] = new char[1] { 'C' };
			categoryList['D'] = new char[1] { 'D' };
			categoryList['E'] = new char[1] { 'E' };
			categoryList['F'] = new char[1] { 'F' };
			categoryList['G'] = new char[1] { 'G' };
			categoryList['H'] = new char[1] { 'H' };
			categoryList['I'] = new char[1] { 'I' };
			categoryList['J'] = new char[1] { 'J' };
			categoryList['K'] = new char[1] { 'K' };
			categoryList['L'] = new char[1] { 'L' };
			categoryList['M'] = new char[1] { 'M' };
			categoryList['N'] = new char[1] { 'N' };
			categoryList['O'] = new char[1] { 'O' };
			categoryList['P'] = new char[1] { 'P' };
			categoryList['Q'] = new char[1] { 'Q' };
			categoryList['R'] = new char[1] { 'R' };
			categoryList['S'] = new char[1] { 'S' };
			categoryList['T'] = new char[1] { 'T' };
			categoryList['U'] = new char[1] { 'U' };
			categoryList['V'] = new char[1] { 'V' };
			categoryList['W'] = new char[1] { 'W' };
			categoryList['X'] = new char[1] { 'X' };
			categoryList['Y'] = new char[1] { 'Y' };
			categoryList['Z'] = new char[1] { 'Z' };
			categoryList['['] = new char[2] { '%', 'K' };
			categoryList['\\'] = new char[2] { '%', 'L' };
			categoryList[']'] = new char[2] { '%', 'M' };
			categoryList['^'] = new char[2] { '%', 'N' };
			categoryList['_'] = new char[2] { '%', 'O' };
			categoryList['`'] = new char[2] { '%', 'W' };
			// Lowercase letters use the '+' shift with the matching uppercase letter, so 'a'
			// becomes "+A".
			categoryList['a'] = new char[2] { '+', 'A' };
			categoryList['b'] = new char[2] { '+', 'B' };
			categoryList['c'] = new char[2] { '+', 'C' };
			categoryList['d'] = new char[2] { '+', 'D' };
			categoryList['e'] = new char[2] { '+', 'E' };
			categoryList['f'] = new char[2] { '+', 'F' };
			categoryList['g'] = new char[2] { '+', 'G' };
			categoryList['h'] = new char[2] { '+', 'H' };
			categoryList['i'] = new char[2] { '+', 'I' };
			categoryList['j'] = new char[2] { '+', 'J' };
			categoryList['k'] = new char[2] { '+', 'K' };
			categoryList['l'] = new char[2] { '+', 'L' };
			categoryList['m'] = new char[2] { '+', 'M' };
			categoryList['n'] = new char[2] { '+', 'N' };
			categoryList['o'] = new char[2] { '+', 'O' };
			categoryList['p'] = new char[2] { '+', 'P' };
			categoryList['q'] = new char[2] { '+', 'Q' };
			categoryList['r'] = new char[2] { '+', 'R' };
			categoryList['s'] = new char[2] { '+', 'S' };
			categoryList['t'] = new char[2] { '+', 'T' };
			categoryList['u'] = new char[2] { '+', 'U' };
			categoryList['v'] = new char[2] { '+', 'V' };
			categoryList['w'] = new char[2] { '+', 'W' };
			categoryList['x'] = new char[2] { '+', 'X' };
			categoryList['y'] = new char[2] { '+', 'Y' };
			categoryList['z'] = new char[2] { '+', 'Z' };
			categoryList['{'] = new char[2] { '%', 'P' };
			categoryList['|'] = new char[2] { '%', 'Q' };
			categoryList['}'] = new char[2] { '%', 'R' };
			categoryList['~'] = new char[2] { '%', 'S' };
			categoryList['\u007f'] = new char[2] { '%', 'T' };
		}

		/// <summary>
		/// Override to return data that will be encoded into the barcode.
		/// </summary>
		/// <returns>The <see cref="string"/> containing the barcode data.</returns>
		protected override string GetDataToEncode(string originalData)
		{
			// Builds the expanded text, which can be up to twice the input length. For example,
			// "Ab" gives "A" plus "+B", which is "A+B".
			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < originalData.Length; i++)
			{
				// The Dictionary indexer throws KeyNotFoundException for a character outside codes
				// 0 to 127, so such input stops encoding instead of being skipped.
				char[] symbols = categoryList[originalData[i]];
				if (symbols != null)
				{
					// Appends the one or two mapped characters in order, with the shift character
					// first, so the reader can pair each shift with the letter after it.
					for (int j = 0; j < symbols.Length; j++)
					{
						builder.Append(symbols[j]);
					}
				}
			}
			// Returns an empty string for empty input. The result holds only plain Code 39
			// characters, which the inherited encoder then turns into bars.
			return builder.ToString();
		}
	}
}
