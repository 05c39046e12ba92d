using System.Collections.Generic;
using Mivoza.Pdf.NetStandard;
using System.Text;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the Code 93 extended barcode element that can be drawn using <see cref="PdfGraphics"/>.
	/// </summary>
	public
#if !Mivoza4Barcode
		class
#else
		partial class
#endif
		PdfCode93ExtendedBarcode : PdfCode93Barcode
	{
		Dictionary<char, char[]> categoryList;

		/// <summary>
		/// Creates instance of the <see cref="PdfCode93ExtendedBarcode"/> class.
		/// </summary>
		public PdfCode93ExtendedBarcode()
		{

		}

		/// <summary>
		/// Creates instance of the <see cref="PdfCode93ExtendedBarcode"/> class.
		/// </summary>
		/// <param name="data">The text to encode in the barcode.</param>
		public PdfCode93ExtendedBarcode(string data)
			: base(data)
		{
		}

		/// <inheritdoc />
		protected override void Initialize()
		{
			base.Initialize();
			allowedSymbols = "\x00\x01\x02\x03\x04\x05\x06\x07\x08\x09\x0A\x0B\x0C\x0D\x0E\x0F\x10\x11\x12\x13\x14\x15\x16\x17\x18\x19\x1A\x1B\x1C\x1D\x1E\x1F\x20\x21\x22\x23\x24\x25\x26\x27\x28\x29\x2A\x2B\x2C\x2D\x2E\x2F\x30\x31\x32\x33\x34\x35\x36\x37\x38\x39\x3A\x3B\x3C\x3D\x3E\x3F\x40\x41\x42\x43\x44\x45\x46\x47\x48\x49\x4A\x4B\x4C\x4D\x4E\x4F\x50\x51\x52\x53\x54\x55\x56\x57\x58\x59\x5A\x5B\x5C\x5D\x5E\x5F\x60\x61\x62\x63\x64\x65\x66\x67\x68\x69\x6A\x6B\x6C\x6D\x6E\x6F\x70\x71\x72\x73\x74\x75\x76\x77\x78\x79\x7A\x7B\x7C\x7D\x7E\x7F";

			categoryList = new Dictionary<char, char[]>();
			categoryList['\x00'] = new char[] { 'ü', 'U' };
			categoryList['\x01'] = new char[] { 'û', 'A' };
			categoryList['\x02'] = new char[] { 'û', 'B' };
			categoryList['\x03'] = new char[] { 'û', 'C' };
			categoryList['\x04'] = new char[] { 'û', 'D' };
			categoryList['\x05'] = new char[] { 'û', 'E' };
			categoryList['\x06'] = new char[] { 'û', 'F' };
			categoryList['\x07'] = new char[] { 'û', 'G' };
			categoryList['\x08'] = new char[] { 'û', 'H' };
			categoryList['\x09'] = new char[] { 'û', 'I' };
			categoryList['\x0A'] = new char[] { 'û', 'J' };
			categoryList['\x0B'] = new char[] { 'û', 'K' };
			categoryList['\x0C'] = new char[] { 'û', 'L' };
			categoryList['\x0D'] = new char[] { 'û', 'M' };
			categoryList['\x0E'] = new char[] { 'û', 'N' };
			categoryList['\x0F'] = new char[] { 'û', 'O' };
			categoryList['\x10'] = new char[] { 'û', 'P' };
			categoryList['\x11'] = new char[] { 'û', 'Q' };
			categoryList['\x12'] = new char[] { 'û', 'R' };
			categoryList['\x13'] = new char[] { 'û', 'S' };
			categoryList['\x14'] = new char[] { 'û', 'T' };
			categoryList['\x15'] = new char[] { 'û', 'U' };
			categoryList['\x16'] = new char[] { 'û', 'V' };
			categoryList['\x17'] = new char[] { 'û', 'W' };
			categoryList['\x18'] = new char[] { 'û', 'X' };
			categoryList['\x19'] = new char[] { 'û', 'Y' };
			categoryList['\x1A'] = new char[] { 'û', 'Z' };
			categoryList['\x1B'] = new char[] { 'ü', 'A' };
			categoryList['\x1C'] = new char[] { 'ü', 'B' };
			categoryList['\x1D'] = new char[] { 'ü', 'C' };
			categoryList['\x1E'] = new char[] { 'ü', 'D' };
			categoryList['\x1F'] = new char[] { 'ü', 'E' };
			categoryList['\x20'] = new char[] { ' ' };
			categoryList['\x21'] = new char[] { 'ý', 'A' };
			categoryList['\x22'] = new char[] { 'ý', 'B' };
			categoryList['\x23'] = new char[] { 'ý', 'C' };
			categoryList['\x24'] = new char[] { 'ý', 'D' };
			categoryList['\x25'] = new char[] { 'ý', 'E' };
			categoryList['\x26'] = new char[] { 'ý', 'F' };
			categoryList['\x27'] = new char[] { 'ý', 'G' };
			categoryList['\x28'] = new char[] { 'ý', 'H' };
			categoryList['\x29'] = new char[] { 'ý', 'I' };
			categoryList['\x2A'] = new char[] { 'ý', 'J' };
			categoryList['\x2B'] = new char[] { 'ý', 'K' };
			categoryList['\x2C'] = new char[] { 'ý', 'L' };
			categoryList['\x2D'] = new char[] { 'ý', 'M' };
			categoryList['\x2E'] = new char[] { 'ý', 'N' };
			categoryList['\x2F'] = new char[] { 'ý', 'O' };
			categoryList['\x30'] = new char[] { '0' };
			categoryList['\x31'] = new char[] { '1' };
			categoryList['\x32'] = new char[] { '2' };
			categoryList['\x33'] = new char[] { '3' };
			categoryList['\x34'] = new char[] { '4' };
			categoryList['\x35'] = new char[] { '5' };
			categoryList['\x36'] = new char[] { '6' };
			categoryList['\x37'] = new char[] { '7' };
			categoryList['\x38'] = new char[] { '8' };
			categoryList['\x39'] = new char[] { '9' };
			categoryList['\x3A'] = new char[] { 'ý', 'Z' };
			categoryList['\x3B'] = new char[] { 'ü', 'F' };
			categoryList['\x3C'] = new char[] { 'ü', 'G' };
			categoryList['\x3D'] = new char[] { 'ü', 'H' };
			categoryList['\x3E'] = new char[] { 'ü', 'I' };
			categoryList['\x3F'] = new char[] { 'ü', 'J' };
			categoryList['\x40'] = new char[] { 'ü', 'V' };
			categoryList['\x41'] = new char[] { 'A' };
			categoryList['\x42'] = new char[] { 'B' };
			categoryList['\x43'] = new char[] { 'C' };
			categoryList['\x44'] = new char[] { 'D' };
			categoryList['\x45'] = new char[] { 'E' };
			categoryList['\x46'] = new char[] { 'F' };
			categoryList['\x47'] = new char[] { 'G' };
			categoryList['\x48'] = new char[] { 'H' };
			categoryList['\x49'] = new char[] { 'I' };
			categoryList['\x4A'] = new char[] { 'J' };
			categoryList['\x4B'] = new char[] { 'K' };
			categoryList['\x4C'] = new char[] { 'L' };
			categoryList['\x4D'] = new char[] { 'M' };
			categoryList['\x4E'] = new char[] { 'N' };
			categoryList['\x4F'] = new char[] { 'O' };
			categoryList['\x50'] = new char[] { 'P' };
			categoryList['\x51'] = new char[] { 'Q' };
			categoryList['\x52'] = new char[] { 'R' };
			categoryList['\x53'] = new char[] { 'S' };
			categoryList['\x54'] = new char[] { 'T' };
			categoryList['\x55'] = new char[] { 'U' };
			categoryList['\x56'] = new char[] { 'V' };
			categoryList['\x57'] = new char[] { 'W' };
			categoryList['\x58'] = new char[] { 'X' };
			categoryList['\x59'] = new char[] { 'Y' };
			categoryList['\x5A'] = new char[] { 'Z' };
			categoryList['\x5B'] = new char[] { 'ü', 'K' };
			categoryList['\x5C'] = new char[] { 'ü', 'L' };
			categoryList['\x5D'] = new char[] { 'ü', 'M' };
			categoryList['\x5E'] = new char[] { 'ü', 'N' };
			categoryList['\x5F'] = new char[] { 'ü', 'O' };
			categoryList['\x60'] = new char[] { 'ü', 'W' };
			categoryList['\x61'] = new char[] { 'þ', 'A' };
			categoryList['\x62'] = new char[] { 'þ', 'B' };
			categoryList['\x63'] = new char[] { 'þ', 'C' };
			categoryList['\x64'] = new char[] { 'þ', 'D' };
			categoryList['\x65'] = new char[] { 'þ', 'E' };
			categoryList['\x66'] = new char[] { 'þ', 'F' };
			categoryList['\x67'] = new char[] { 'þ', 'G' };
			categoryList['\x68'] = new char[] { 'þ', 'H' };
			categoryList['\x69'] = new char[] { 'þ', 'I' };
			categoryList['\x6A'] = new char[] { 'þ', 'J' };
			categoryList['\x6B'] = new char[] { 'þ', 'K' };
			categoryList['\x6C'] = new char[] { 'þ', 'L' };
			categoryList['\x6D'] = new char[] { 'þ', 'M' };
			categoryList['\x6E'] = new char[] { 'þ', 'N' };
			categoryList['\x6F'] = new char[] { 'þ', 'O' };
			categoryList['\x70'] = new char[] { 'þ', 'P' };
			categoryList['\x71'] = new char[] { 'þ', 'Q' };
			categoryList['\x72'] = new char[] { 'þ', 'R' };
			categoryList['\x73'] = new char[] { 'þ', 'S' };
			categoryList['\x74'] = new char[] { 'þ', 'T' };
			categoryList['\x75'] = new char[] { 'þ', 'U' };
			categoryList['\x76'] = new char[] { 'þ', 'V' };
			categoryList['\x77'] = new char[] { 'þ', 'W' };
			categoryList['\x78'] = new char[] { 'þ', 'X' };
			categoryList['\x79'] = new char[] { 'þ', 'Y' };
			categoryList['\x7A'] = new char[] { 'þ', 'Z' };
			categoryList['\x7B'] = new char[] { 'ü', 'P' };
			categoryList['\x7C'] = new char[] { 'ü', 'Q' };
			categoryList['\x7D'] = new char[] { 'ü', 'R' };
			categoryList['\x7E'] = new char[] { 'ü', 'S' };
			categoryList['\x7F'] = new char[] { 'ü', 'T' };
		}

		/// <inheritdoc />
		protected override string GetDataToEncode(string originalData)
		{
			StringBuilder sb = new StringBuilder();

			for (int index = 0; index < originalData.Length; index++)
			{
				char[] chars = categoryList[originalData[index]];
				if (chars != null)
				{
					for (int i = 0; i < chars.Length; i++)
					{
						sb.Append(chars[i]);
					}
				}
			}

			return sb.ToString();
		}
	}
}
