using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents PDF set font and size text state operator.
	/// </summary>
	public class PdfSetTextFontAndSizeOperator : PdfContentStreamOperator
	{
		#region Fields
		private PdfCosName m_fontID;
		private double m_fontSize;
		private bool m_isFontChanged;
		private PdfFont m_font;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetTextFontAndSizeOperator"/> class.
		/// </summary>
		public PdfSetTextFontAndSizeOperator() : base(PdfContentStreamOperatorType.SetTextFontAndSize)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetTextFontAndSizeOperator"/> class.
		/// </summary>
		public PdfSetTextFontAndSizeOperator(PdfCosName fontID, double fontSize) : base(PdfContentStreamOperatorType.SetTextFontAndSize)
		{
			m_fontID = fontID;
			m_fontSize = fontSize;
		}

		internal PdfSetTextFontAndSizeOperator(PdfCosName fontID, double fontSize, PdfFont font) : this(fontID, fontSize)
		{
			m_font = font;
		}

		/// <summary>
		/// Gets or sets font ID.
		/// </summary>
		public PdfCosName FontID
		{
			get { return m_fontID; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("FontID");
				}
				m_fontID = value;
			}
		}

		/// <summary>
		/// Gets or sets font size.
		/// </summary>
		public double FontSize
		{
			get { return m_fontSize; }
			set { m_fontSize = value; }
		}

		/// <summary>
		/// Gets or sets currently used font.
		/// </summary>
		public PdfFont Font
		{
			get { return m_font; }
			set
			{
				// A reference comparison decides the flag. Reassigning the same font clears it.
				// The internal constructor sets the field directly, so that font is not
				// registered.
				m_isFontChanged = value != m_font;
				m_font = value;
			}
		}

		internal override void Write(Stream stream)
		{
			// Without a font ID, neither the operands nor the operator are written.
			if (m_fontID != null)
			{
				NetStandard.PdfTokenWriter.Write(stream, m_fontID.Value);
				stream.WriteByte(Convert.ToByte(' '));
				// The size follows the name, giving the order name, size, operator. The size is
				// not range-checked.
				NetStandard.PdfTokenWriter.WriteNumbers(stream, new double[] { m_fontSize });
				base.Write(stream);

				// The font is added to the resources only when it was newly assigned through the
				// property and a context exists.
				if (m_isFontChanged && m_font != null)
				{
					if (Context != null)
					{
						// Missing Resources and Font dictionaries are created. An existing font
						// under the same ID is overwritten.
						var resources = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
						if (resources == null)
						{
							resources = new PdfCosDictionary();
							Context.ContentStreamContainer[PdfNames.Resources] = resources;
						}

						var fonts = resources[PdfNames.Font] as PdfCosDictionary;
						if (fonts == null)
						{
							fonts = new PdfCosDictionary();
							resources[PdfNames.Font] = fonts;
						}

						fonts[m_fontID] = m_font.FontDictionary;
					}
				}
			}
		}
	}
}
