/*
 * Groups pattern values as plain read-write properties with no logic or validation. Instances can
 * only be created inside the assembly, through the internal constructor. Every field starts at its
 * default value until a caller sets it. Arrays and other reference-type values are stored by
 * reference, so changing them after assignment changes what the pattern holds. EditorBrowsable
 * Never hides the public members from editor completion lists without limiting access to them.
 */
using System.ComponentModel;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Rendering.Core
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GraphicPattern
    {
        /// <summary>
        /// Both arrays are kept exactly as given; their lengths are not checked.
        /// </summary>
        private double[] bbox;

        private double[] area;

        private PdfRenderingSurface tile;

        /// <summary>
        /// Typed as object, so any value can be stored here and readers must cast it.
        /// </summary>
        private object canvas;

        private GraphicShading shading;

        private double xStep;

        private double yStep;

        private PdfMatrix matrix;

        /// <summary>
        /// A plain int with no conversion on get or set.
        /// </summary>
        private int argbFill;

        internal GraphicPattern()
        {
            return;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double[] Bbox
        {
            get
            {
                return this.bbox;
            }
            set
            {
                this.bbox = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double[] Area
        {
            get
            {
                return this.area;
            }
            set
            {
                this.area = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfRenderingSurface Tile
        {
            get
            {
                return this.tile;
            }
            set
            {
                this.tile = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public object Canvas
        {
            get
            {
                return this.canvas;
            }
            set
            {
                this.canvas = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public GraphicShading Shading
        {
            get
            {
                return this.shading;
            }
            set
            {
                this.shading = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double XStep
        {
            get
            {
                return this.xStep;
            }
            set
            {
                this.xStep = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double YStep
        {
            get
            {
                return this.yStep;
            }
            set
            {
                this.yStep = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public Mivoza.Pdf.Graphics.PdfMatrix Matrix
        {
            get
            {
                return this.matrix;
            }
            set
            {
                this.matrix = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public int ArgbFill
        {
            get
            {
                return this.argbFill;
            }
            set
            {
                this.argbFill = value;
            }
        }
    }
}
