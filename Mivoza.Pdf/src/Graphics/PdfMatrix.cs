using System;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a transformation matrix.
    /// </summary>
    public class PdfMatrix
    {
        /// <summary>
        /// 2.220446049250313e-16 is double machine epsilon; off-diagonal or diagonal entries below
        /// it count as zero when testing axis alignment.
        /// </summary>
        private const double AxisTolerance = 2.220446049250313e-16;

        private double m_M11;
        private double m_M12;
        private double m_M21;
        private double m_M22;
        private double m_TX;
        private double m_TY;

        /// <summary>
        /// Initializes a new instance of the PdfMatrix class to the identity matrix.
        /// </summary>
        public PdfMatrix()
        {
            m_M11 = 1;
            m_M12 = 0;
            m_M21 = 0;
            m_M22 = 1;
            m_TX = 0;
            m_TY = 0;
        }

        /// <summary>
        /// Initializes a new instance of the PdfMatrix class according to the specified elements.
        /// </summary>
        /// <param name="m11">The value of the first row and first column of the new PdfMatrix.</param>
        /// <param name="m12">The value of the first row and second column of the new PdfMatrix.</param>
        /// <param name="m21">The value of the second row and first column of the new PdfMatrix.</param>
        /// <param name="m22">The value of the second row and second column of the new PdfMatrix.</param>
        /// <param name="tx">The translational value for the new PdfMatrix.</param>
        /// <param name="ty">The translational value for the new PdfMatrix.</param>
        public PdfMatrix(double m11, double m12, double m21, double m22, double tx, double ty)
        {
            m_M11 = m11;
            m_M12 = m12;
            m_M21 = m21;
            m_M22 = m22;
            m_TX = tx;
            m_TY = ty;
        }

        /// <summary>
        /// The array must hold at least six values in the order m11, m12, m21, m22, tx, ty; extra
        /// elements are ignored and a shorter array throws.
        /// </summary>
        internal PdfMatrix(double[] matrix)
        {
            m_M11 = matrix[0];
            m_M12 = matrix[1];
            m_M21 = matrix[2];
            m_M22 = matrix[3];
            m_TX = matrix[4];
            m_TY = matrix[5];
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfMatrix" /> class.
        /// </summary>
        /// <param name="matrix">The matrix.</param>
        public PdfMatrix(PdfMatrix matrix)
            : this()
        {
            // A null source leaves the identity set up by the chained constructor instead of
            // throwing.
            if (matrix != null)
            {
                m_M11 = matrix.M11;
                m_M12 = matrix.M12;
                m_M21 = matrix.M21;
                m_M22 = matrix.M22;
                m_TX = matrix.TX;
                m_TY = matrix.TY;
            }
        }

        /// <summary>
        /// Gets or set value of the first row and first column of the PdfMatrix.
        /// </summary>
        public double M11
        {
            get
            {
                return m_M11;
            }
            set
            {
                m_M11 = value;
            }
        }

        /// <summary>
        /// Gets or set value of the first row and second column of the PdfMatrix.
        /// </summary>
        public double M12
        {
            get
            {
                return m_M12;
            }
            set
            {
                m_M12 = value;
            }
        }

        /// <summary>
        /// Gets or set value of the second row and first column of the PdfMatrix.
        /// </summary>
        public double M21
        {
            get
            {
                return m_M21;
            }
            set
            {
                m_M21 = value;
            }
        }

        /// <summary>
        /// Gets or set value of the second row and second column of the PdfMatrix.
        /// </summary>
        public double M22
        {
            get
            {
                return m_M22;
            }
            set
            {
                m_M22 = value;
            }
        }

        /// <summary>
        /// Gets or sets a translation value on the X axis for the PdfMatrix.
        /// </summary>
        public double TX
        {
            get
            {
                return m_TX;
            }
            set
            {
                m_TX = value;
            }
        }

        /// <summary>
        /// Gets or sets a translation value on the Y axis for the PdfMatrix.
        /// </summary>
        public double TY
        {
            get
            {
                return m_TY;
            }
            set
            {
                m_TY = value;
            }
        }

        /// <summary>
        /// Gets the scaling factor of the x-axis.
        /// </summary>
        /// <remarks>Returns the scaling factor of the x-axis, based on the current transform.</remarks>
        ///
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public double XScale
        {
            get
            {
                // When one entry of the first row is zero the other one's absolute value is
                // returned directly, skipping the square root; for (3, 4) the general branch gives
                // 5.
                if (m_M12 == 0)
                {
                    if (m_M11 > 0)
                    {
                        return m_M11;
                    }
                    else
                    {
                        return -m_M11;
                    }
                }
                else if (m_M11 == 0)
                {
                    if (m_M12 > 0)
                    {
                        return m_M12;
                    }
                    else
                    {
                        return -m_M12;
                    }
                }
                else
                {
                    return Math.Sqrt(m_M11 * m_M11 + m_M12 * m_M12);
                }
            }
        }

        /// <summary>
        /// Gets the scaling factor of the y-axis.
        /// </summary>
        /// <remarks>Returns the scaling factor of the y-axis, based on the current transform.</remarks>
        ///
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public double YScale
        {
            get
            {
                // Same shortcut as XScale but over the second row: (0, -2) yields 2, and (3, 4)
                // yields 5.
                if (m_M21 == 0)
                {
                    if (m_M22 > 0)
                    {
                        return m_M22;
                    }
                    else
                    {
                        return -m_M22;
                    }
                }
                else if (m_M22 == 0)
                {
                    if (m_M21 > 0)
                    {
                        return m_M21;
                    }
                    else
                    {
                        return -m_M21;
                    }
                }
                else
                {
                    return Math.Sqrt(m_M21 * m_M21 + m_M22 * m_M22);
                }
            }
        }

        /// <summary>
        /// Gets the expansion factor of the PdfMatrix. This property is read-only.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public double Expansion
        {
            get
            {
                // Square root of the absolute determinant, i.e. the linear scale of areas;
                // scale(2, 8) has determinant 16 and gives 4.
                return Math.Sqrt(Math.Abs((m_M11 * m_M22) - (m_M12 * m_M21)));
            }
        }

        /// <summary>
        /// Gets a value indicating whether the PdfMatrix maps the coordinate axes onto the coordinate axes.
        /// </summary>
        internal bool IsAffine
        {
            get
            {
                // True when the matrix is either diagonal (scale only) or anti-diagonal (a 90 or
                // 270 degree turn with scale), so axes map onto axes.
                return (Math.Abs(m_M12) < AxisTolerance && Math.Abs(m_M21) < AxisTolerance) ||
                    (Math.Abs(m_M11) < AxisTolerance && Math.Abs(m_M22) < AxisTolerance);
            }
        }

        /// <summary>
        /// Inverts the PdfMatrix.
        /// </summary>
        public void Invert()
        {
            // Holds the reciprocal of the determinant despite its name; a singular matrix gives
            // infinity here and every element becomes infinite or NaN without an exception.
            double determinant = 1 / ((m_M11 * m_M22) - (m_M12 * m_M21));

            double A11 = m_M22 * determinant;
            double A12 = -m_M12 * determinant;
            double A21 = -m_M21 * determinant;
            double A22 = m_M11 * determinant;
            // The new translation is the old translation run through the inverted linear part and
            // negated, so Invert followed by the original maps any point back to itself.
            double A31 = -m_TX * A11 - m_TY * A21;
            double A32 = -m_TX * A12 - m_TY * A22;

            m_M11 = A11;
            m_M12 = A12;
            m_M21 = A21;
            m_M22 = A22;
            m_TX = A31;
            m_TY = A32;
        }

        /// <summary>
        /// Multiplies a three-row/three-column matrix by another three-row/three-column matrix.
        /// </summary>
        /// <param name="matrix">An initialized PdfMatrix to multiply by or to add to another PdfMatrix in a Matrix collection.</param>
        public void Multiply(PdfMatrix matrix)
        {
            Multiply(matrix, false);
        }

        /// <summary>
        /// Multiplies or appends a three-row/three-column matrix by another three-row/three-column matrix.
        /// </summary>
        /// <param name="matrix">An initialized PdfMatrix to multiply by or to add to another PdfMatrix in a Matrix collection.</param>
        /// <param name="append">The order in which to multiply the specified matrix. true to multiply the three-row/three-column matrix by the specified matrix; otherwise, false.	</param>
        public void Multiply(PdfMatrix matrix, bool append)
        {
            double M11, M12, M21, M22, TX, TY;

            // With append false the argument is applied first and this matrix after it (prepend);
            // with append true this matrix is applied first. Translate, Rotate and Scale all
            // prepend.
            if (!append)
            {
                M11 = m_M11 * matrix.m_M11 + m_M21 * matrix.m_M12;
                M12 = m_M12 * matrix.m_M11 + m_M22 * matrix.m_M12;
                TX = m_M11 * matrix.m_TX + m_M21 * matrix.m_TY + m_TX;
                M21 = m_M11 * matrix.m_M21 + m_M21 * matrix.m_M22;
                M22 = m_M12 * matrix.m_M21 + m_M22 * matrix.m_M22;
                TY = m_M12 * matrix.m_TX + m_M22 * matrix.m_TY + m_TY;
            }
            else
            {
                M11 = m_M11 * matrix.m_M11 + m_M12 * matrix.m_M21;
                M12 = m_M11 * matrix.m_M12 + m_M12 * matrix.m_M22;
                M21 = m_M21 * matrix.m_M11 + m_M22 * matrix.m_M21;
                M22 = m_M21 * matrix.m_M12 + m_M22 * matrix.m_M22;
                TX = m_TX * matrix.m_M11 + m_TY * matrix.m_M21 + matrix.m_TX;
                TY = m_TX * matrix.m_M12 + m_TY * matrix.m_M22 + matrix.m_TY;
            }

            // Results are built in locals before being stored, because each formula still reads
            // the old field values.
            m_M11 = M11;
            m_M12 = M12;
            m_M21 = M21;
            m_M22 = M22;
            m_TX = TX;
            m_TY = TY;
        }

        /// <summary>
        /// Applies the specified translation by prepending it to the PdfMatrix.
        /// </summary>
        /// <param name="tx">x-coordinate translation.</param>
        /// <param name="ty">y-coordinate translation.</param>
        public void Translate(double tx, double ty)
        {
            var translationMatrix = new PdfMatrix(1, 0, 0, 1, tx, ty);

            Multiply(translationMatrix, false);
        }

        /// <summary>
        /// Applies the specified rotation by prepending it to the PdfMatrix.
        /// </summary>
        /// <param name="angle">The angle.</param>
        public void Rotate(double angle)
        {
            // The angle is in degrees; positive values turn counter-clockwise in PDF user space,
            // e.g. 90 gives (0, 1, -1, 0).
            double M11 = Math.Cos((Math.PI * angle) / 180);
            double M12 = Math.Sin((Math.PI * angle) / 180);
            double M21 = -Math.Sin((Math.PI * angle) / 180);
            double M22 = Math.Cos((Math.PI * angle) / 180);

            var rotationMatrix = new PdfMatrix(M11, M12, M21, M22, 0, 0);

            Multiply(rotationMatrix, false);
        }

        /// <summary>
        /// Applies the specified scaling operation by prepending it to the PdfMatrix.
        /// </summary>
        /// <param name="sx">Scale factor in the x-axis direction.</param>
        /// <param name="sy">Scale factor in the y-axis direction.</param>
        public void Scale(double sx, double sy)
        {
            var scaleMatrix = new PdfMatrix(sx, 0, 0, sy, 0, 0);

            Multiply(scaleMatrix, false);
        }

        /// <summary>
        /// Multiplies each x and y coordinate pair of an array of points by a three-row/three-column matrix.
        /// </summary>
        /// <param name="points">The points.</param>
        public void TransformPoints(PdfPoint[] points)
        {
            for (int i = 0; i < points.Length; i++)
            {
                this.TransformPointInPlace(points[i]);
            }
        }

        /// <summary>
        /// Multiplies each x and y coordinate pair of an array of double values by three-by-three matrix.
        /// </summary>
        /// <param name="points">The points.</param>
        public void TransformPoints(double[] points)
        {
            // Values are read as x,y pairs; a trailing odd element is left untouched.
            for (int i = 0; i < points.Length - 1; i = i + 2)
            {
                double x = m_M11 * points[i] + m_M21 * points[i + 1] + m_TX;
                double y = m_M12 * points[i] + m_M22 * points[i + 1] + m_TY;

                points[i] = x;
                points[i + 1] = y;
            }
        }

        /// <summary>
        /// Multiplies each x and y coordinate pair of an array of points by a three-by-three matrix, using only the first four elements of the matrix. The z coordinate of the points is drawn from the points parameter.
        /// </summary>
        /// <param name="points">An array containing the x and y coordinates for each point to be transformed by the matrix.</param>
        public void TransformVectors(PdfPoint[] points)
        {
            for (int i = 0; i < points.Length; i++)
            {
                // The array slots are replaced with new point objects, unlike TransformPoints,
                // which changes the existing objects in place.
                points[i] = this.TransformVector(points[i]);
            }
        }

        /// <summary>
        /// Multiplies each x and y coordinate pair by a three-row/three-column matrix and returns the resulting values as a pdf point.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <returns></returns>
        public PdfPoint TransformPoint(double x, double y)
        {
            // A fresh point is made so the caller's values are never altered.
            PdfPoint point = new PdfPoint(x, y);
            this.TransformPointInPlace(point);
            return point;
        }

        /// <summary>
        /// Multiplies each x and y coordinate pair by a three-row/three-column matrix.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void TransformPoint(ref float x, ref float y)
        {
            double x2 = m_M11 * x + m_M21 * y + m_TX;
            double y2 = m_M12 * x + m_M22 * y + m_TY;

            // Computed in double and narrowed to float only at the end, so precision is lost only
            // once.
            x = (float)x2;
            y = (float)y2;
        }

        /// <summary>
        /// Multiplies each x and y coordinate pair by a three-row/three-column matrix.
        /// </summary>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void TransformPoint(ref double x, ref double y)
        {
            double x2 = m_M11 * x + m_M21 * y + m_TX;
            double y2 = m_M12 * x + m_M22 * y + m_TY;

            x = x2;
            y = y2;
        }

        /// <summary>
        /// Determines whether transform scales.
        /// </summary>
        /// <returns>true if transform scales otherwise false.</returns>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool IsScaled()
        {
            // Counts as scaled when each off-diagonal term is under 1/1000 of its diagonal
            // partner, so near-zero rotation noise is tolerated.
            return Math.Abs(M12 * 1000) < Math.Abs(M11) && Math.Abs(M21 * 1000) < Math.Abs(M22);
        }

        /// <summary>
        /// Determines whether transform is rotated to 90 degree.
        /// </summary>
        /// <returns>true if transform is rotated to 90 degree otherwise false</returns>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool Is90Rotated()
        {
            // Mirror of IsScaled: diagonal terms must be under 1/1000 of the off-diagonal ones,
            // covering 90 and 270 degree turns.
            return Math.Abs(M11 * 1000) < Math.Abs(M12) && Math.Abs(M22 * 1000) < Math.Abs(M21);
        }

        /// <summary>
        /// Applies the geometric transform represented by this PdfMatrix to a specified point.
        /// </summary>
        /// <param name="point">The pdf point to transform.</param>
        /// <returns>The transformed point.</returns>
        ///
        public PdfPoint TransformPoint(PdfPoint point)
        {
            return TransformPoint(point.m_X, point.m_Y);
        }

        /// <summary>
        /// Applies only the scale and rotate components of this PdfMatrix to the specified vector, using only the specified x and y values.
        /// </summary>
        /// <remarks>The translation elements of the transformation matrix are ignored, so only scaling and rotation are applied to the vector.</remarks>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <returns>The transformed vector.</returns>
        public PdfPoint TransformVector(double x, double y)
        {
            // Translation is left out, so the result is a direction or length, not a position.
            return new PdfPoint { X = m_M11 * x + m_M21 * y, Y = m_M12 * x + m_M22 * y }; ;
        }

        /// <summary>
        ///  Applies only the scale and rotate components of this PdfMatrix to the specified vector.
        /// </summary>
        /// <remarks>The translation elements of the transformation matrix are ignored, so only scaling and rotation are applied to the vector.</remarks>
        /// <param name="point">The point to transform.</param>
        /// <returns>The transformed vector.</returns>
        public PdfPoint TransformVector(PdfPoint point)
        {
            return TransformVector(point.X, point.Y);
        }

        /// <summary>
        /// Applies the inverse of the geometric transform represented by this PdfMatrix to a specified point.
        /// </summary>
        /// <param name="point">The point to transform.</param>
        /// <returns>The transformed point.</returns>
        public PdfPoint InverseTransformPoint(PdfPoint point)
        {
            return this.InverseTransformPoint(point.X, point.Y);
        }

        /// <summary>
        /// Applies the inverse of the geometric transform represented by this PdfMatrix to a specified point.
        /// </summary>
        /// <param name="x">The x coordinate to transform.</param>
        /// <param name="y">The y coordinate to transform.</param>
        /// <returns>The transformed point.</returns>
        public PdfPoint InverseTransformPoint(double x, double y)
        {
            var point = new PdfPoint();
            // Solved by Cramer's rule instead of inverting a copy; a zero determinant yields
            // infinity or NaN.
            point.X = (this.m_M22 * (x - this.m_TX) - this.m_M21 * (y - this.m_TY)) / (this.m_M22 * this.m_M11 - this.m_M21 * this.m_M12);

            // Y is recovered from whichever equation has a nonzero divisor; when m21 is 0 the
            // second row is used, and if m22 is also 0 the divisor is zero.
            if (this.m_M21 != 0)
            {
                point.Y = (x - this.m_TX - this.m_M11 * point.X) / this.m_M21;
            }
            else
            {
                point.Y = (y - this.m_TY - this.m_M12 * point.X) / this.m_M22;
            }

            return point;
        }

        /// <summary>
        /// Applies the inverse of the geometric transform represented by this PdfMatrix to an array of points.
        /// </summary>
        /// <param name="points">The points.</param>
        public void InverseTransformPoints(PdfPoint[] points)
        {
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = this.InverseTransformPoint(points[i]);
            }
        }

        /// <summary>
        /// Returns matrix that represents a translation.
        /// </summary>
        /// <param name="tx">x-coordinate translation.</param>
        /// <param name="ty">y-coordinate translation.</param>
        /// <returns>The transformation matrix.</returns>
        public static PdfMatrix TranslatedMatrix(double tx, double ty)
        {
            return new PdfMatrix(1, 0, 0, 1, tx, ty);
        }

        /// <summary>
        /// Returns matrix that represents rotation.
        /// </summary>
        /// <param name="angle">The angle in degree.</param>
        /// <returns>The transformation matrix.</returns>
        public static PdfMatrix RotatedMatrix(double angle)
        {
            double m11 = Math.Cos((Math.PI * angle) / 180);
            double m12 = Math.Sin((Math.PI * angle) / 180);
            double m21 = -Math.Sin((Math.PI * angle) / 180);
            double m22 = Math.Cos((Math.PI * angle) / 180);

            return new PdfMatrix(m11, m12, m21, m22, 0, 0);
        }

        /// <summary>
        /// Returns matrix that represents a scale.
        /// </summary>
        /// <param name="sx">Scale factor in the x-axis direction.</param>
        /// <param name="sy">Scale factor in the y-axis direction.</param>
        /// <returns>The transformation matrix.</returns>
        public static PdfMatrix ScaledMatrix(double sx, double sy)
        {
            return new PdfMatrix(sx, 0, 0, sy, 0, 0);
        }

        /// <summary>
        /// Transform rectangle and make it orthogonal to x-axis.
        /// </summary>
        /// <param name="x1">The lower-left x-coordinate of the rectangle.</param>
        /// <param name="y1">The lower-left y-coordinate of the rectangle.</param>
        /// <param name="x2">The upper-right x-coordinate of the rectangle.</param>
        /// <param name="y2">The upper-right y-coordinate of the rectangle.</param>
        /// <returns></returns>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public double[] TransformRectangle(double x1, double y1, double x2, double y2)
        {
            double[] rect = new double[] { x1, y1, x2, y2 };

            // An inverted x range is returned unchanged and untransformed; inverted y values are
            // not checked.
            if (x1 > x2)
            {
                return rect;
            }

            // All four corners are transformed because under rotation or skew any one of them can
            // become the extreme; the result is their axis-aligned bounding box.
            PdfPoint pointLL = TransformPoint(x1, y1);
            PdfPoint pointLR = TransformPoint(x1, y2);
            PdfPoint pointUR = TransformPoint(x2, y2);
            PdfPoint pointUL = TransformPoint(x2, y1);

            rect[0] = Math.Min(Math.Min(pointLL.X, pointLR.X), Math.Min(pointUR.X, pointUL.X));
            rect[1] = Math.Min(Math.Min(pointLL.Y, pointLR.Y), Math.Min(pointUR.Y, pointUL.Y));
            rect[2] = Math.Max(Math.Max(pointLL.X, pointLR.X), Math.Max(pointUR.X, pointUL.X));
            rect[3] = Math.Max(Math.Max(pointLL.Y, pointLR.Y), Math.Max(pointUR.Y, pointUL.Y));

            return rect;
        }

        internal double GetRotateAngleRadian()
        {
            // Angle of the transformed x axis; for a pure 90 degree rotation it is pi/2.
            return Math.Atan2(this.m_M12, this.m_M11);
        }

        internal PdfPoint GetScale()
        {
            var testPdfPoints = new[] { new PdfPoint(1.0, 1.0) };

            var invTestPdfPoints = new[] { new PdfPoint(1.0, 1.0) };

            var toDegrees = this.GetRotateAngleRadian() * (180.0 / Math.PI);

            var matrix = new PdfMatrix();

            // The angle is narrowed to float, so small differences from the exact rotation can
            // show up in the ratios below.
            matrix.Rotate((float)toDegrees);

            matrix.TransformVectors(testPdfPoints);

            this.TransformVectors(invTestPdfPoints);

            var scale = new PdfPoint(1.0, 1.0);

            // Scale per axis is the ratio between this matrix's effect on (1, 1) and that of a
            // pure rotation by the same angle; a zero component in the rotated vector falls back
            // to 1.
            scale.X = testPdfPoints[0].X == 0 ? 1.0 : Math.Abs(invTestPdfPoints[0].X / testPdfPoints[0].X);

            scale.Y = testPdfPoints[0].Y == 0 ? 1.0 : Math.Abs(invTestPdfPoints[0].Y / testPdfPoints[0].Y);

            // A zero scale on one axis takes the other axis's value so neither result is zero
            // unless both are.
            if (scale.Y == 0)
            {
                scale.Y = scale.X;
            }

            if (scale.X == 0)
            {
                scale.X = scale.Y;
            }

            return scale;
        }

        internal PdfPoint GetRealScale()
        {
            var vector = new[] { new PdfPoint(1.0, 0.0) };
            this.TransformVectors(vector);

            // Length of the transformed unit x vector; scale(3, 4) gives 3, rotation by any angle
            // gives 1.
            var scaleX = Math.Sqrt(vector[0].X * vector[0].X + vector[0].Y * vector[0].Y);

            // Lengths within 1e-7 of 1 are snapped to exactly 1 to absorb rounding from
            // trigonometric entries.
            if (Math.Abs(1.0 - scaleX) < 1e-07)
            {
                scaleX = 1.0;
            }

            vector = new[] { new PdfPoint(0.0, 1.0) };
            this.TransformVectors(vector);

            var scaleY = Math.Sqrt(vector[0].X * vector[0].X + vector[0].Y * vector[0].Y);

            if (Math.Abs(1.0 - scaleY) < 1e-07)
            {
                scaleY = 1.0;
            }

            return new PdfPoint(scaleX, scaleY);
        }

        internal void TransformPointInPlace(PdfPoint point)
        {
            // Inputs are copied first because both output formulas need the original x and y.
            double inputX = point.m_X, inputY = point.m_Y;

            double x = m_M11 * inputX + m_M21 * inputY + m_TX;
            double y = m_M12 * inputX + m_M22 * inputY + m_TY;

            point.m_X = x;
            point.m_Y = y;
        }
    }
}
