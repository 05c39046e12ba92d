/*
 * Static helpers that measure, test, build and apply PdfMatrix transforms; TransformBox overwrites
 * the caller's four-element box array in place instead of returning a new one.
 */
using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
    class MatrixHelper
    {
        /// <summary>
        /// Square root of the absolute determinant; for a matrix scaling x by 2 and y by 8 the
        /// determinant is 16 and the result is 4, and mirroring an axis gives the same value
        /// because of the absolute value.
        /// </summary>
        internal static double GetScale(PdfMatrix item)
        {
            return Math.Sqrt(Math.Abs(item.M11 * item.M22 - item.M12 * item.M21));
        }

        /// <summary>
        /// True when both off-diagonal terms are below the near-zero tolerance, or, failing that,
        /// when both diagonal terms are, as in a quarter turn that swaps the axes; any other mix
        /// returns false.
        /// </summary>
        internal static bool IsRectilinear(PdfMatrix item)
        {
            if (!(Math.Abs(item.M12) < 2.220446049250313e-16) ||
                !(Math.Abs(item.M21) < 2.220446049250313e-16))
            {
                if (Math.Abs(item.M11) < 2.220446049250313e-16)
                {
                    return Math.Abs(item.M22) < 2.220446049250313e-16;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Takes the first six array elements in order as a, b, c, d, e and f of the matrix.
        /// </summary>
        internal static PdfMatrix FromArray(Core.Cos.PdfCosArray array)
        {
            double a, b, c, d, e, f;

            a = array.GetElementAsNumber(0);
            b = array.GetElementAsNumber(1);
            c = array.GetElementAsNumber(2);
            d = array.GetElementAsNumber(3);
            e = array.GetElementAsNumber(4);
            f = array.GetElementAsNumber(5);

            return new PdfMatrix(a, b, c, d, e, f);
        }

        internal static void TransformBox(PdfMatrix matrix, double[] box)
        {
            // Axis-aligned case: two opposite corners are enough, but a negative axis factor would
            // reverse their order, so the coordinates are swapped first; with M11 = -1, box
            // [0,0,10,5] becomes [10,0,0,5] and maps to [-10,0,0,5], still min before max.
            if (Math.Abs(matrix.M12) < 2.220446049250313e-16 &&
                Math.Abs(matrix.M21) < 2.220446049250313e-16)
            {
                if (matrix.M11 < 0)
                {
                    var swapValue = box[0];
                    box[0] = box[2];
                    box[2] = swapValue;
                }

                if (matrix.M22 < 0)
                {
                    var swapValue = box[1];
                    box[1] = box[3];
                    box[3] = swapValue;
                }

                var point1 = matrix.TransformPoint(box[0], box[1]);
                var point2 = matrix.TransformPoint(box[2], box[3]);

                box[0] = point1.X;
                box[1] = point1.Y;
                box[2] = point2.X;
                box[3] = point2.Y;
            }
            else
            {
                // General case: all four corners are transformed and their bounding box is taken,
                // since a rotation or shear can move any corner to an extreme.
                var transformPoints = new PdfPoint[]
                {
                    new PdfPoint(box[0], box[1]),
                    new PdfPoint(box[0], box[3]),
                    new PdfPoint(box[2], box[3]),
                    new PdfPoint(box[2], box[1]),
                };

                matrix.TransformPoints(transformPoints);

                box[0] = Math.Min(Math.Min(transformPoints[0].X, transformPoints[1].X), Math.Min(transformPoints[2].X, transformPoints[3].X));
                box[1] = Math.Min(Math.Min(transformPoints[0].Y, transformPoints[1].Y), Math.Min(transformPoints[2].Y, transformPoints[3].Y));
                box[2] = Math.Max(Math.Max(transformPoints[0].X, transformPoints[1].X), Math.Max(transformPoints[2].X, transformPoints[3].X));
                box[3] = Math.Max(Math.Max(transformPoints[0].Y, transformPoints[1].Y), Math.Max(transformPoints[2].Y, transformPoints[3].Y));
            }
        }
    }
}
