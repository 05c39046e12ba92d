using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents pen (stroke) that is used to draw.
    /// </summary>
    public class PdfPen
    {
        /// <summary>
        /// Represents the color of the pen.
        /// </summary>
        protected PdfColor color;
        private double width;
        private PdfLineJoin lineJoin;
        private PdfLineCap lineCap;
        private double dashOffset;
        private double[] dashPattern;

        /// <summary>
        /// Initializes a new instance of the PdfPen class with the specified color and width.
        /// </summary>
        /// <param name="color">The color used to draw.</param>
        /// <param name="width">The creation width.</param>
        public PdfPen(PdfColor color, double width)
        {
            // Goes through the virtual setter, so PdfPatternPen enforces its pattern-only rule
            // during construction.
            this.Color = color;
            this.Width = width;
            this.LineJoin = PdfLineJoin.Miter;
            this.LineCap = PdfLineCap.Flat;
            this.DashOffset = 0;
            this.DashPattern = null;
        }

        /// <summary>
        /// Initializes a new instance of the PdfPen class with a default RGB color and width 1.
        /// </summary>
        ///
        public PdfPen()
            : this(new PdfRgbColor(), 1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfPen class with the specified PdfPen.
        /// </summary>
        /// <param name="pen">An initialized PdfPen to copy from.</param>
        public PdfPen(PdfPen pen)
        {
            if (pen == null)
            {
                throw new ArgumentNullException("pen");
            }
            // A plain pen cannot take a pattern pen's color; a PdfPatternPen is copied with its own
            // constructor, which goes through base(pen) and passes this check.
            if (pen is PdfPatternPen && !(this is PdfPatternPen))
            {
                throw new ArgumentException("A pen cannot created from a pattern pen.");
            }

            if (pen.Color != null)
            {
                // Color and dash array are deep-copied, so the new pen can change them without
                // affecting the source.
                this.color = pen.Color.Copy();
            }

            this.width = pen.Width;
            this.lineJoin = pen.LineJoin;
            this.lineCap = pen.LineCap;
            if (pen.DashPattern != null)
            {
                this.dashPattern = (double[])pen.DashPattern.Clone();
            }
            this.dashOffset = pen.DashOffset;
        }

        /// <summary>
        /// Gets or sets the color used to draw.
        /// </summary>
        public virtual PdfColor Color
        {
            get
            {
                return this.color;
            }
            set
            {
                // Pattern colors are reserved for PdfPatternPen; null is allowed.
                if (value is PdfPatternColor)
                {
                    throw new ArgumentException("A pattern color can be used only with a pattern pen.");
                }
                this.color = value;
            }
        }

        /// <summary>
        /// Gets or sets the pen width.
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
        /// Gets or sets the pen line join.
        /// </summary>
        public PdfLineJoin LineJoin
        {
            get
            {
                return this.lineJoin;
            }
            set
            {
                this.lineJoin = value;
            }
        }

        /// <summary>
        /// Gets or sets the pen line cap.
        /// </summary>
        public PdfLineCap LineCap
        {
            get
            {
                return this.lineCap;
            }
            set
            {
                this.lineCap = value;
            }
        }

        /// <summary>
        /// Gets or sets the pen dash offset.
        /// </summary>
        public double DashOffset
        {
            get
            {
                return this.dashOffset;
            }
            set
            {
                this.dashOffset = value;
            }
        }

        /// <summary>
        /// Gets or sets the pen dash pattern.
        /// </summary>
        public double[] DashPattern
        {
            get
            {
                return this.dashPattern;
            }
            set
            {
                this.dashPattern = value;
                // Clearing the dash pattern also resets the offset to 0, so setting DashPattern
                // after DashOffset matters.
                if (this.dashPattern == null)
                {
                    this.dashOffset = 0;
                }
            }
        }
    }
}
