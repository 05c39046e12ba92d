using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// TrueType font that uses ANSI character encoding.
	/// </summary>
	public class PdfAnsiTrueTypeFont : PdfTrueTypeFont
	{
		/// <summary>
		/// Used when reading an existing document; loadFontFile decides whether an embedded
		/// FontFile2 is parsed.
		/// </summary>
		internal PdfAnsiTrueTypeFont(PdfCosDictionary fontDictionary, bool loadFontFile)
			: base(fontDictionary, loadFontFile)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfAnsiTrueTypeFont"/> class with specified parameters.
		/// </summary>
		/// <param name="path">Path to TrueType file.</param>
		/// <param name="size">Font size.</param>
		/// <param name="embed">Specifies whether font file will be embedded to output. Setting this property to 'false' will reduce size of output but could cause missing font problem during third party document viewing or printing.</param>
		public PdfAnsiTrueTypeFont(string path, double size, bool embed)
			: this(path, 0, size, embed)
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfAnsiTrueTypeFont"/> class with specified parameters.
		/// </summary>
		/// <param name="path">Path to TrueType file.</param>
		/// <param name="index">Index of font to use in collection. Default value is 0.</param>
		/// <param name="size">Font size.</param>
		/// <param name="embed">Specifies whether font file will be embedded to output. Setting this property to 'false' will reduce size of output but could cause missing font problem during third party document viewing or printing.</param>
		public PdfAnsiTrueTypeFont(string path, int index, double size, bool embed)
			: base(path, index, size, embed, false, new OtfFeatureOptions())
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfAnsiTrueTypeFont"/> class with specified parameters.
		/// </summary>
		/// <param name="stream">Stream containing TrueType font data.</param>
		/// <param name="size">Font size.</param>
		/// <param name="embed">Specifies whether font file will be embedded to output. Setting this property to 'false' will reduce size of output but could cause missing font problem during third party document viewing or printing.</param>
		public PdfAnsiTrueTypeFont(Stream stream, double size, bool embed)
			: this(stream, 0, size, embed)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfAnsiTrueTypeFont"/> class with specified parameters.
		/// </summary>
		/// <param name="stream">Stream containing TrueType font data.</param>
		/// <param name="index">Index of font to use in collection. Default value is 0.</param>
		/// <param name="size">Font size.</param>
		/// <param name="embed">Specifies whether font file will be embedded to output. Setting this property to 'false' will reduce size of output but could cause missing font problem during third party document viewing or printing.</param>
		public PdfAnsiTrueTypeFont(Stream stream, int index, double size, bool embed)
			: base(stream, index, size, embed, false, new OtfFeatureOptions())
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfAnsiTrueTypeFont"/> class from existing instance.
		/// </summary>
		/// <param name="font">Existing <see cref="PdfAnsiTrueTypeFont"/> instance.</param>
		public PdfAnsiTrueTypeFont(PdfAnsiTrueTypeFont font)
			: base(font)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfAnsiTrueTypeFont"/> class from existing instance.
		/// </summary>
		/// <param name="font">Existing <see cref="PdfAnsiTrueTypeFont"/> instance.</param>
		/// <param name="size">Font size for new instance. Original file is reused.</param>
		public PdfAnsiTrueTypeFont(PdfAnsiTrueTypeFont font, double size)
			: this(font)
		{
			// Only the size changes; the font data and dictionary stay shared with the source
			// instance.
			Size = size;
		}
	}
}
