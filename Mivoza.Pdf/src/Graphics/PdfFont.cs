using System;
using System.Globalization;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Base class of the fonts: size and style, metrics, the font dictionary and the encoding
	/// of text for content streams.
	/// </summary>
	public abstract class PdfFont
	{
		/// <summary>
		/// Metrics of the font.
		/// </summary>
		protected PdfFontMetrics fontMetrics;

		/// <summary>
		/// Encoding from characters to the codes written in content streams.
		/// </summary>
		protected PdfEncoding encoding;

		private double size = 10;
		private bool bold;
		private bool italic;
		private bool underline;
		private bool strikethrough;
		private double characterSpacing;
		private double strikethroughOffset;
		private PdfTextRenderingMode textRenderingMode = PdfTextRenderingMode.FillText;
		private PdfCosDictionary fontDictionary;
		private string resourceName;

		/// <summary>
		/// Gets or sets the font size in points.
		/// </summary>
		public double Size
		{
			get { return size; }
			set { size = value; }
		}

		/// <summary>
		/// Gets or sets whether the font is bold.
		/// </summary>
		public virtual bool Bold
		{
			get { return bold; }
			set { bold = value; }
		}

		/// <summary>
		/// Gets or sets whether the font is italic.
		/// </summary>
		public virtual bool Italic
		{
			get { return italic; }
			set { italic = value; }
		}

		/// <summary>
		/// Gets or sets whether drawn text is underlined.
		/// </summary>
		public bool Underline
		{
			get { return underline; }
			set { underline = value; }
		}

		/// <summary>
		/// Gets or sets whether drawn text is struck through.
		/// </summary>
		public bool Strikethrough
		{
			get { return strikethrough; }
			set { strikethrough = value; }
		}

		/// <summary>
		/// Gets or sets the distance of the strikethrough line above the baseline; 0 places it
		/// at a default height.
		/// </summary>
		public double StrikethroughOffset
		{
			get { return strikethroughOffset; }
			set { strikethroughOffset = value; }
		}

		/// <summary>
		/// Gets or sets the extra space added after each character (Tc).
		/// </summary>
		public double CharacterSpacing
		{
			get { return characterSpacing; }
			set { characterSpacing = value; }
		}

		/// <summary>
		/// Gets or sets how drawn text is painted (Tr).
		/// </summary>
		public PdfTextRenderingMode TextRenderingMode
		{
			get { return textRenderingMode; }
			set { textRenderingMode = value; }
		}

		/// <summary>
		/// Gets the metrics of the font.
		/// </summary>
		public PdfFontMetrics Metrics
		{
			get { return fontMetrics; }
		}

		/// <summary>
		/// The font dictionary.
		/// </summary>
		internal PdfCosDictionary FontDictionary
		{
			get { return fontDictionary; }
			set { fontDictionary = value; }
		}

		/// <summary>
		/// The encoding of the font.
		/// </summary>
		internal PdfEncoding FontEncoding
		{
			get { return encoding; }
		}

		/// <summary>
		/// Resource name under which the font is listed in default resources (for example a
		/// form's /DR) and in default appearance strings.
		/// </summary>
		internal string ResourceName
		{
			get
			{
				if (resourceName == null)
				{
					resourceName = "/F" + PdfSyntaxHelper.RandomName(5);
				}
				return resourceName;
			}
			set { resourceName = value; }
		}

		/// <summary>
		/// Height of the font above the baseline at the current size.
		/// </summary>
		internal abstract double Ascent { get; }

		/// <summary>
		/// Distance between two baselines at the current size.
		/// </summary>
		internal abstract double LineSpacing { get; }

		/// <summary>
		/// True for a simple (one byte per character) font.
		/// </summary>
		internal abstract bool IsSimpleFont { get; }

		/// <summary>
		/// True when the font applies kerning to drawn text.
		/// </summary>
		internal virtual bool AppliesKerning
		{
			get { return false; }
		}

		/// <summary>
		/// Width of a character in thousandths of the font size.
		/// </summary>
		internal abstract double GetCharWidth(char character);

		/// <summary>
		/// Encodes text as a string operand of a text showing operator.
		/// </summary>
		internal abstract byte[] EncodeText(string text, bool kerning);

		/// <summary>
		/// Width of the text at the current size.
		/// </summary>
		internal virtual double GetTextWidth(string text)
		{
			double width = 0;
			for (int i = 0; i < text.Length; i++)
			{
				width += GetCharWidth(text[i]);
			}
			return width * size / 1000;
		}

		/// <summary>
		/// Encodes text as the elements of a TJ array stretched to the given width: the
		/// missing width is spread over the spaces.
		/// </summary>
		internal virtual byte[] EncodeJustifiedText(string text, double width, bool kerning)
		{
			int spaceCount = 0;
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == ' ')
				{
					spaceCount++;
				}
			}

			if ((spaceCount == 0) || (size == 0))
			{
				return EncodeText(text, kerning);
			}

			double adjustment = (1000 * (width - GetTextWidth(text))) / spaceCount / size;
			string separator = string.Format(CultureInfo.InvariantCulture, ") {0:0.######} (", -adjustment);
			StringBuilder sb = new StringBuilder("(");
			string[] words = text.Split(' ');
			for (int i = 0; i < words.Length; i++)
			{
				if (i > 0)
				{
					sb.Append(' ');
					sb.Append(separator);
				}
				sb.Append(EscapeLiteralString(words[i]));
			}
			sb.Append(')');
			return (encoding ?? PdfWinAnsiEncoding.FreePlugin).DetachDatabase(sb.ToString());
		}

		/// <summary>
		/// Encodes text as it is written to a content stream.
		/// </summary>
		public virtual byte[] EncodeString(string text)
		{
			return EncodeText(text, false);
		}

		/// <summary>
		/// Records the characters of text as used, so an embedded subset includes them.
		/// </summary>
		internal virtual void MarkUsedCharacters(string text)
		{
		}

		/// <summary>
		/// Number of characters of text that fit in the width: up to and including a line break,
		/// otherwise up to the last space that fits. A negative value means the text had to be
		/// broken inside a word.
		/// </summary>
		internal int GetFittedTextLength(string text, double width, PdfStringLayoutOptions layout)
		{
			double lineWidth = 0;
			int lastSpace = -1;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '\n')
				{
					return i + 1;
				}
				if (c == '\r')
				{
					return ((i + 1 < text.Length) && (text[i + 1] == '\n')) ? i + 2 : i + 1;
				}

				lineWidth += GetCharWidth(c) * size / 1000 + characterSpacing;
				if ((lineWidth > width) && (c != ' '))
				{
					if (lastSpace >= 0)
					{
						return lastSpace + 1;
					}
					return -Math.Max(1, i);
				}
				if (c == ' ')
				{
					lastSpace = i;
				}
			}

			return text.Length;
		}

		/// <summary>
		/// Escapes the characters with a meaning inside a literal string: \ ( ).
		/// </summary>
		internal static string EscapeLiteralString(string text)
		{
			if (text == null)
			{
				return "";
			}
			return text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
		}

		/// <summary>
		/// Creates the font object for a font dictionary read from a file.
		/// </summary>
		internal static PdfFont CreateFromDictionary(PdfCosDictionary fontDictionary)
		{
			string subtype = fontDictionary.GetKeyValueAsString(PdfNames.Subtype, "");
			switch (subtype)
			{
				case "/TrueType":
					return new PdfAnsiTrueTypeFont(fontDictionary, true);
				case "/Type0":
					return new PdfLoadedType0Font(fontDictionary);
				case "/Type1":
					if (fontDictionary[PdfNames.FontDescriptor] == null)
					{
						return new PdfStandardFont(fontDictionary);
					}
					return new PdfType1Font(fontDictionary);
			}
			return null;
		}
	}
}
