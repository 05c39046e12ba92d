using Mivoza.Pdf.NetStandard;
using System.Text;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the EAN-8 barcode element that can be drawn using <see cref="PdfGraphics"/>.
	/// </summary>
	public 
#if !Mivoza4Barcode
		class 
#else
		partial class 
#endif
		PdfEan8Barcode : PdfEanBarcode
	{
		/// <summary>
		/// Creates instance of the <see cref="PdfEan8Barcode"/> class.
		/// </summary>
		public PdfEan8Barcode()
		{

		}

		/// <summary>
		/// Creates instance of the <see cref="PdfEan8Barcode"/> class.
		/// </summary>
		/// <param name="data">The text to encode in the barcode.</param>
		public PdfEan8Barcode(string data)
			: base(data)
		{
		}

		/// <inheritdoc />
		protected override void Initialize()
		{
			base.Initialize();
			separateCheckDigit = false;
			splitData = true;
			requiredLength = new int[] { 7 };
			groupEncodeCount = 4;
			groupDisplayCount = 4;
		}

		/// <inheritdoc />
		protected override string GetFirstDigit()
		{
			return "";
		}

		/// <inheritdoc />
		protected override string GetDataToEncode(string originalData)
		{
			StringBuilder sb = new StringBuilder();
			
			for (int index = 0; index < 4; index++)
			{
				int val = originalData[index] - '0';
				sb.Append((char)val);
			}

			sb.Append(middleSymbol);
			sb.Append(originalData.Substring(4));

			return sb.ToString();
		}
	}
}
