/*
 * One node of a path chain: a command code held in a byte, a coordinate array read as x,y pairs,
 * and a link to the next node. The copy constructor clones the coordinates but not the link.
 * Transform maps every pair through an affine matrix in place.
 */
using System;
using System.Text;
using System.ComponentModel;
using Mivoza.Pdf.Graphics;


namespace Mivoza.Pdf.Rendering.Core
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GraphicPathItem
    {
        /// <summary>
        /// Command codes fit in the low four bits that CmdMask 15 selects; the flag values are
        /// multiples of 16 lying in the high four bits that flagMask 240 selects.
        /// </summary>
        public const int CmdStop = 0;

        public const int CmdMoveTo = 1;

        public const int CmdLineTo = 2;

        public const int CmdCCurve = 3;

        public const int CmdVCurve = 4;

        public const int CmdYCurve = 5;

        public const int CmdClose = 6;

        public const int CmdEndPoly = 15;

        public const int CmdMask = 15;

        internal const int flagStop = 0;

        internal const int flagMoveTo = 16;

        internal const int flagLineTo = 32;

        internal const int flagCCurve = 64;

        internal const int flagVCurve = 128;

        internal const int flagMask = 240;

        private byte command;

        private double[] points;

        private GraphicPathItem next;

        internal GraphicPathItem()
        {
            return;
        }

        /// <summary>
        /// item.Points must be non-null. Cloning a double array gives an independent copy, and Next
        /// is left null so the copy starts unlinked.
        /// </summary>
        internal GraphicPathItem(GraphicPathItem item)
        {
            this.command = item.command;
            this.points = (double[])item.Points.Clone();
            return;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public byte ItemCommand
        {
            get
            {
                return this.command;
            }
            set
            {
                this.command = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public double[] Points
        {
            get
            {
                return this.points;
            }
            set
            {
                this.points = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public GraphicPathItem Next
        {
            get
            {
                return this.next;
            }
            set
            {
                this.next = value;
            }
        }

        /// <summary>
        /// Computes x' = M11·x + M21·y + TX and y' = M12·x + M22·y + TY, both from the old pair
        /// before either is written. Example: M11 = M22 = 2, TX = 10 and the rest 0 turn (1,1) into
        /// (12,2). A trailing odd value is left as is.
        /// </summary>
        internal void Transform(PdfMatrix matrix)
        {
            if (this.points != null)
            {
                for (int i = 0; i < points.Length - 1; i += 2)
                {
                    double internalData = matrix.M11 * points[i] + matrix.M21 * points[i + 1] + matrix.TX;
                    double x = matrix.M12 * points[i] + matrix.M22 * points[i + 1] + matrix.TY;
                    points[i] = internalData;
                    points[i + 1] = x;
                }
            }

            return;
        }

        /// <summary>
        /// Prints coordinates with at most six decimals in the current culture, then the command
        /// unless it is 255. For example, a MoveTo at (1.5,2) gives "1.5 2 1".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < points.Length; i++)
            {
                sb.AppendFormat("{0:0.######} ", points[i]);
            }

            if (command != Byte.MaxValue)
            {
                sb.Append(command);
            }
            return sb.ToString();
        }
    }
}
