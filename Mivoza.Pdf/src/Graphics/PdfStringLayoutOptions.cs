namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Specifies options for layout of string.
	/// </summary>
	public class PdfStringLayoutOptions
	{
		private PdfStringHorizontalAlign horizontalAlign; 
		private PdfStringVerticalAlign verticalAlign; 
		private double x; 
		private double y; 
		private double width; 
		private double height;
		private double rotation;
		private double lineSpacingAdjustment;
		private bool forceLongWordsWrap;

		/// <summary>
		/// Creates new PdfStringLayoutOptions object.
		/// </summary>
		public PdfStringLayoutOptions()
		{
			// Defaults place text at the top-left with a zero-sized layout rectangle and no
			// rotation.
			this.horizontalAlign = PdfStringHorizontalAlign.Left; 
			this.verticalAlign = PdfStringVerticalAlign.Top; 
			this.x = 0; 
			this.y = 0;
			this.width = 0;
			this.height = 0; 
			this.rotation = 0;
			// LineSpacingAdjustment is not assigned here, so it keeps the default double value of
			// zero.
			this.forceLongWordsWrap = false;
		}

		/// <summary>
		/// Creates new PdfStringLayoutOptions object.
		/// </summary>
		public PdfStringLayoutOptions(PdfStringLayoutOptions source)
		{
			// Source must not be null; dereferencing it throws NullReferenceException rather than
			// ArgumentNullException.
			this.horizontalAlign = source.HorizontalAlign; 
			this.verticalAlign = source.VerticalAlign; 
			this.x = source.X;
			this.y = source.Y;
			this.width = source.Width;
			this.height = source.Height;
			// LineSpacingAdjustment is copied from the source.
			this.lineSpacingAdjustment = source.LineSpacingAdjustment;
			this.rotation = source.Rotation;
			this.forceLongWordsWrap = source.ForceLongWordsWrap;
		}

		/// <summary>
		/// Gets or sets value that specifies horizontal alignment of text within rectangle.
		/// </summary>
		public PdfStringHorizontalAlign HorizontalAlign
		{
			get
			{
				return this.horizontalAlign;
			}

			set
			{
				this.horizontalAlign = value; 
			}
		}

		/// <summary>
		/// Gets or sets value that specifies vertical alignment of text within rectangle.
		/// </summary>
		public PdfStringVerticalAlign VerticalAlign
		{
			get
			{
				return this.verticalAlign;
			}

			set
			{
				this.verticalAlign = value;
			}
		}

		/// <summary>
		/// Gets or sets value that specifies x-coordinate of top left corner of layout rectangle.
		/// </summary>
		public double X
		{
			get
			{
				return this.x;
			}

			set
			{
				this.x = value; 
			}
		}

		/// <summary>
		/// Gets or sets value that specifies y-coordinate of top left corner of layout rectangle.
		/// </summary>
		public double Y
		{
			get
			{
				return this.y;
			}
			set
			{
				this.y = value; 
			}
		}

		/// <summary>
		/// Gets or sets value that specifies width of layout rectangle.
		/// </summary>
		public double Width
		{
			get
			{
				return this.width;
			}
			set
			{
				this.width = value; 
			}
		}

		/// <summary>
		/// Gets or sets value that specifies height of layout rectangle.
		/// </summary>
		public double Height
		{
			get
			{
				return this.height;
			}
			set
			{
				this.height = value; 
			}
		}

		/// <summary>
		/// Gets or sets value that specifies text rotation angle.
		/// </summary>
		public double Rotation
		{
			get
			{
				return this.rotation;
			}
			set
			{
				this.rotation = value; 
			}
		}

		/// <summary>
		/// Gets or sets value that specifies line spacing percent adjustment.
		/// </summary>
		public double LineSpacingAdjustment
		{
			get
			{
				return this.lineSpacingAdjustment;
			}

			set
			{
				this.lineSpacingAdjustment = value;
			}
		}

		/// <summary>
		/// Gets or sets value that specifies whether long words should be wrapped or not.
		/// </summary>
		public bool ForceLongWordsWrap
		{
			get
			{
				return this.forceLongWordsWrap;
			}
			set
			{
				this.forceLongWordsWrap = value; 
			}
		}
	}
}
