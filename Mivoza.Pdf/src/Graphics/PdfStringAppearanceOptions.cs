namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies options for appearance of string.
	/// </summary>
	public class PdfStringAppearanceOptions
	{
		private PdfFont font;
		private PdfPen pen;
		private PdfBrush brush; 

		/// <summary>
		/// Creates new PdfStringAppearanceOptions object.
		/// </summary>
		public PdfStringAppearanceOptions()
		{
			this.font = null; 
			this.pen = null; 
			// Text defaults to a black fill with no outline; the font stays null until a caller
			// assigns one.
			this.brush = new PdfBrush(new PdfRgbColor(0, 0, 0));
		}

		/// <summary>
		/// Creates new PdfStringAppearanceOptions object.
		/// </summary>
		/// <param name="font">The font object that specifies how string is to be drawn.</param>
		/// <param name="pen">The pen object that specifies how outline of the string is to be drawn.</param>
		/// <param name="brush">The brush object that specifies how string is to be filled.</param>
		public PdfStringAppearanceOptions(PdfFont font, PdfPen pen, PdfBrush brush)
		{
			// Arguments are stored as given, with no null check, so any of the three may be null
			// here.
			this.font = font; 
			this.pen = pen; 
			this.brush = brush;
		}

		/// <summary>
		/// Gets or sets PdfFont object that specifies how string is to be drawn.
		/// </summary>
		public PdfFont Font
		{
			get
			{
				return this.font;
			}

			set
			{
				this.font = value; 
			}
		}

		/// <summary>
		/// Gets or sets PdfPen object that specifies how text outline is to be drawn.
		/// </summary>
		public PdfPen Pen
		{
			get
			{
				return this.pen;
			}

			set
			{
				this.pen = value; 
			}
		}

		/// <summary>
		/// Gets or sets PdfBrush object that specifies how text is to be drawn.
		/// </summary>
		public PdfBrush Brush
		{
			get
			{
				return this.brush;
			}

			set
			{
				this.brush = value;
			}
		}
	}
}
