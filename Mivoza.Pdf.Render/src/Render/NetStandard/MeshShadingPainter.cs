/*
 * Rasterizes PDF shadings (axial, radial and triangle mesh) by reducing every shape to triangles
 * that are clipped to a device-space bounding box and scan-converted with 16.16 fixed-point
 * interpolation. Paint folds the shading matrix into the caller's transform and picks a drawing
 * routine by shading type; each routine ends in FillQuad or FillTriangle, which clips, then walks
 * edges and draws spans. In function mode the shapes are first drawn as one 0–255 parameter into a
 * two-channel scratch surface. Each scratch pixel is then mapped through a 256-entry color table
 * into a pattern surface, which is composited onto the target. One byte buffer allocated by Paint
 * is passed down every path as per-pixel scratch.
 */
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;
using Mivoza.Pdf.Graphics;

using System;
using System.Linq;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Every member is static and scratch arrays are allocated per call, so no state lives between
    /// paints except the buffer each Paint call passes down.
    /// </summary>
    internal class MeshShadingPainter
    {

        /// <summary>
        /// Device-space distance used to push axial strip edges out across the axis. It is also the
        /// multiplier of the unnormalized axis vector for extensions, so drawn shapes reach far
        /// beyond any page and the clipper trims them to bounds.
        /// </summary>
        private const int ExtendDistance = 32000;

        /// <summary>
        /// A triangle clipped against four box edges gains at most one vertex per edge, so 3 + 4 =
        /// 7, which matches the 7 rows FillTriangle allocates.
        /// </summary>
        private const int MaxClipVertices = 7;

        /// <summary>
        /// Row width of per-vertex arrays: x and y plus up to 32 interpolated components, matching
        /// the 32-entry arrays in Paint and DrawSpan.
        /// </summary>
        private const int MaxComponents = 34;

        /// <summary>
        /// Result codes of ClipX and ClipY, matched by ClipPolygon as literal case values 0 to 3;
        /// each name describes the edge from its first to its second vertex relative to the clip
        /// line.
        /// </summary>
        private const int ClipBothInside = 0;

        private const int ClipBothOutside = 1;

        /// <summary>
        /// In the two mixed cases the clipper has already overwritten the outside endpoint with the
        /// intersection when it returns.
        /// </summary>
        private const int ClipOutToIn = 2;

        private const int ClipInToOut = 3;
        /// <summary>
        /// Allocates rows independent inner arrays of columns default-valued elements; rows of zero
        /// yields an empty outer array.
        /// </summary>
        internal static T[][] NewGrid<T>(int rows, int columns)
        {
            T[][] result = new T[rows][];
            for (int rowIt = 0; rowIt < rows; rowIt++)
            {
                result[rowIt] = new T[columns];
            }
            return result;
        }
        /// <summary>
        /// bounds is the device-pixel rectangle to fill. Shading types other than 0, 1 and 2 draw
        /// no shapes, though in function mode the lookup pass and composite still run.
        /// </summary>
        internal static void Paint(GraphicShading shading, PdfMatrix transform, PdfRenderingSurface targetSurface, BoundingBox bounds)
        {

            int i, j;

            PdfRenderingSurface patternSurface = null;
            PdfRenderingSurface surface = null;
            // Indexed by the 0–255 shading parameter; each row holds target color bytes followed
            // by one alpha byte.
            byte[][] functionLut = NewGrid<byte>(256, 32);
            double[] components = new double[32];
            // Holds one pixel in DrawSpan and serves as scratch for SurfaceCompositor; every
            // drawing path below shares it.
            byte[] receiver = new byte[16384];

            PdfMatrix matrix = new PdfMatrix(transform);
            // Points are pushed through this combined matrix to go from shading space to device
            // space.
            matrix.Multiply(shading.Matrix, false);

            if (shading.UseFunction == true)
            {
                // Entry i of Function holds the shading color-space components followed by one
                // extra value used as alpha. Bytes come from truncation, so a component of 0.5
                // gives (byte)127.5 = 127.
                for (i = 0; i < 256; i++)
                {
                    ColorSpaceConverter.ConvertColor(shading.ColorSpace, shading.Function[i], 0, targetSurface.ColorSpace, components, 0);
                    for (j = 0; j < targetSurface.ColorSpace.ColorComponentCount; j++)
                    {
                        functionLut[i][j] = (byte)(components[j] * 255);
                    }
                    // After the loop j equals the target component count, so alpha lands in the
                    // slot right after the converted colors.
                    functionLut[i][j] = (byte)(shading.Function[i][shading.ColorSpace.ColorComponentCount] * 255);
                }
                // Both surfaces cover exactly bounds: the two-channel surface receives the
                // parameter in channel 0 and coverage in channel 1 from DrawSpan, and
                // patternSurface receives the final colors.
                patternSurface = targetSurface.CreateCompatibleSurface(bounds.X1, bounds.Y1, bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1);
                surface = new NChannelRenderingSurface(bounds.X1, bounds.Y1, bounds.X2 - bounds.X1, bounds.Y2 - bounds.Y1, 2);
            }
            else
            {
                // Without a function the vertices carry real color components and are drawn
                // straight onto the target.
                surface = targetSurface;
            }
            // Type 0 is axial, 1 radial, 2 a triangle mesh.
            if (shading.Type == 0)
            {
                InsertGroup(shading, matrix, surface, bounds, receiver);
            }
            else
            {
                if (shading.Type == 1)
                {
                    DrawRadialShading(shading, matrix, surface, bounds, receiver);
                }
                else
                {
                    if (shading.Type == 2)
                    {
                        DrawTriangleMesh(shading, matrix, surface, bounds, receiver);
                    }
                }
            }
            if (shading.UseFunction == true)
            {
                byte[] source = new byte[32];

                byte[] target = new byte[32];
                int y;
                int x;
                // Each scratch pixel's coverage is scaled by the table alpha for its parameter,
                // then every color byte is scaled by that product, giving premultiplied output.
                for (y = bounds.Y1; y < bounds.Y2; y++)
                {
                    for (x = bounds.X1; x < bounds.X2; x++)
                    {
                        i = 0;
                        // GetPixel here takes coordinates relative to surface.X and surface.Y, and
                        // SetPixel below takes them relative to the pattern's Bounds corner, so
                        // the loops can run in device coordinates.
                        surface.GetPixel(x - surface.X, y - surface.Y, source, 0);
                        int index = source[0];
                        int alpha = ColorMath.Multiply(source[1], functionLut[index][patternSurface.BuildControl - 1]);
                        for (j = 0; j < patternSurface.BuildControl - 1; j++)
                        {
                            target[i++] = (byte)ColorMath.Multiply(functionLut[index][j], alpha);
                        }
                        target[i] = (byte)alpha;
                        patternSurface.SetPixel(x - patternSurface.Bounds.X1, y - patternSurface.Bounds.Y1, target, 0);
                    }
                }
                // The pattern is blended onto the target at full opacity using the shared scratch
                // buffer.
                SurfaceCompositor.Composite(targetSurface, patternSurface, 255, receiver);
            }
        }

        /// <summary>
        /// Draws an axial shading whose axis runs from (Mesh[0], Mesh[1]) to (Mesh[3], Mesh[4]). A
        /// strip 2 × ExtendDistance wide across the axis gets parameter 0 along the start line,
        /// rising to 255 along the end line. Each Extend flag adds a constant-valued strip beyond
        /// its end.
        /// </summary>
        internal static void InsertGroup(GraphicShading shading, PdfMatrix matrix, PdfRenderingSurface surface, BoundingBox bounds, byte[] buffer)
        {
            PdfPoint extend10 = new PdfPoint();
            PdfPoint extend11 = new PdfPoint();

            PdfPoint start = matrix.TransformPoint(shading.Mesh[0], shading.Mesh[1]);
            PdfPoint end = matrix.TransformPoint(shading.Mesh[3], shading.Mesh[4]);
            double angle = Math.Atan2(end.Y - start.Y, end.X - start.X);
            // A quarter turn from the axis gives the direction of the start and end lines.
            angle += (float)(Math.PI / 2);//Angle in page space

            PdfPoint e0 = OffsetPoint(start, ExtendDistance, angle);
            PdfPoint e1 = OffsetPoint(end, ExtendDistance, angle);

            PdfPoint b0 = OffsetPoint(start, -ExtendDistance, angle);
            PdfPoint b1 = OffsetPoint(end, -ExtendDistance, angle);

            // FillQuad splits this into triangles (e0, b0, b1) and (e0, b1, e1), so edge e0–b0
            // gets 0 and edge e1–b1 gets 255.
            FillQuad(surface, e0, e1, b0, b1, 0, 255, 0, 255, 3, bounds, buffer);

            if (shading.Extend[0] == true)
            {
                // The axis vector is not normalized, so the extension reaches ExtendDistance axis
                // lengths back. An axis 100 units long puts the far edge 3,200,000 units before
                // the start line.
                extend10.X = e0.X - (end.X - start.X) * ExtendDistance;
                extend10.Y = e0.Y - (end.Y - start.Y) * ExtendDistance;

                extend11.X = b0.X - (end.X - start.X) * ExtendDistance;
                extend11.Y = b0.Y - (end.Y - start.Y) * ExtendDistance;

                FillQuad(surface, extend10, extend11, e0, b0, 0, 0, 0, 0, 3, bounds, buffer);
            }

            if (shading.Extend[1] == true)
            {
                extend10.X = e1.X + (end.X - start.X) * ExtendDistance;
                extend10.Y = e1.Y + (end.Y - start.Y) * ExtendDistance;

                extend11.X = b1.X + (end.X - start.X) * ExtendDistance;
                extend11.Y = b1.Y + (end.Y - start.Y) * ExtendDistance;

                // Same construction past the end line, filled with the end value 255.
                FillQuad(surface, extend10, extend11, e1, b1, 255, 255, 255, 255, 3, bounds, buffer);

            }
        }
        /// <summary>
        /// Draws a radial shading between circle 0 (Mesh[0..2]) and circle 1 (Mesh[3..5]), kept in
        /// shading space here and transformed per point inside DrawRadialBand. Bands are drawn in
        /// order: the optional extension before circle 0, the 0-to-255 band, then the optional
        /// extension past circle 1.
        /// </summary>
        private static void DrawRadialShading(GraphicShading shading, PdfMatrix matrix, PdfRenderingSurface surface, BoundingBox bounds, byte[] buffer)
        {
            PdfPoint extend10 = new PdfPoint();
            double extend11;

            double ratio;

            //First draw a band from -extend to 0 with begin color

            //We extend circle 0 to -infinity => point 1 to a point P which is the intersection between axis and circle 0
            PdfPoint center0 = new PdfPoint(shading.Mesh[0], shading.Mesh[1]);
            double radius0 = shading.Mesh[2];
            PdfPoint center1 = new PdfPoint(shading.Mesh[3], shading.Mesh[4]);
            double radius1 = shading.Mesh[5];

            if (shading.Extend[0] == true)
            {
                // If circle 0 is the smaller, the ratio is where the interpolated radius reaches
                // zero, so the extension ends at the cone tip. Example: radius0 10 and radius1 30
                // give ratio 10 / -20 = -0.5, moving the center half the axis back with radius 10
                // + 20 × -0.5 = 0. Otherwise the circle moves ExtendDistance axis lengths back,
                // and its radius does not shrink.
                if (radius0 < radius1)
                {
                    ratio = radius0 / (radius0 - radius1);
                }
                else
                {
                    ratio = -ExtendDistance;
                }
                extend10.X = center0.X + (center1.X - center0.X) * ratio;
                extend10.Y = center0.Y + (center1.Y - center0.Y) * ratio;

                extend11 = radius0 + (radius1 - radius0) * ratio;


                // Both circles take value 0, giving a solid band in the start value.
                DrawRadialBand(surface, matrix, extend10, extend11, 0, center0, radius0, 0, bounds, buffer);
            }

            //Then draw a band between 0 and 1 with gradient from begin to end colors
            DrawRadialBand(surface, matrix, center0, radius0, 0, center1, radius1, 255, bounds, buffer);

            //Then draw a gradient from 1 to +infinity with end color
            if (shading.Extend[1] == true)
            {
                // Mirror of the start case. If circle 1 is the smaller, the band ends where the
                // radius reaches zero beyond circle 1; otherwise it runs ExtendDistance axis
                // lengths past circle 1.
                if (radius0 > radius1)
                {
                    ratio = radius1 / (radius1 - radius0);
                }
                else
                {
                    ratio = -ExtendDistance;
                }
                extend10.X = center1.X + (center0.X - center1.X) * ratio;
                extend10.Y = center1.Y + (center0.Y - center1.Y) * ratio;

                extend11 = radius1 + (radius0 - radius1) * ratio;


                DrawRadialBand(surface, matrix, center1, radius1, 255, extend10, extend11, 255, bounds, buffer);
            }
        }

        /// <summary>
        /// Reads Mesh as a flat list of triangles of three vertices each. A vertex is x, y, then
        /// either ColorComponentCount color values or, in function mode, one parameter. With three
        /// components a triangle takes (2 + 3) × 3 = 15 doubles, and integer division drops any
        /// trailing partial triangle.
        /// </summary>
        private static void DrawTriangleMesh(GraphicShading shading, PdfMatrix matrix, PdfRenderingSurface surface, BoundingBox bounds, byte[] buffer)
        {

            // Rows hold the transformed x and y plus 0–255 scaled components of the three vertices
            // and are reused for every triangle.
            double[][] data = NewGrid<double>(3, MaxComponents);
            PdfPoint point = new PdfPoint();//Optimisation
            int index = 0;
            int triangleCount;
            int j, k;

            double[] mesh = shading.Mesh.ToArray();
            if (shading.UseFunction == false)
            {
                triangleCount = mesh.Length / ((2 + shading.ColorSpace.ColorComponentCount) * 3);
            }
            else
            {
                triangleCount = mesh.Length / 9;
            }
            while (triangleCount-- > 0)
            {

                for (k = 0; k < 3; k++)
                {

                    point.X = mesh[index++];
                    point.Y = mesh[index++];

                    point = matrix.TransformPoint(point);

                    data[k][0] = point.X;
                    data[k][1] = point.Y;

                    if (shading.UseFunction == false)
                    {
                        // Writes the converted color from slot 2 so that x and y stay in slots 0
                        // and 1.
                        ColorSpaceConverter.ConvertColor(shading.ColorSpace, mesh, index, surface.ColorSpace, data[k], 2);
                        for (j = 0; j < surface.ColorSpace.ColorComponentCount; j++)
                        {
                            data[k][j + 2] *= 255;
                        }
                        // index advances by the source component count, which can differ from the
                        // surface count used for scaling above.
                        index += shading.ColorSpace.ColorComponentCount;
                    }
                    else
                    {
                        data[k][2] = mesh[index++] * 255;
                    }
                }

                // dim counts x and y plus the surface's components; FillTriangle interpolates
                // slots 2 to dim - 1.
                FillTriangle(surface, data[0], data[1], data[2], 2 + surface.ColorSpace.ColorComponentCount, bounds, buffer);
            }
        }

        /// <summary>
        /// Moves point by distance along angle in radians; a negative distance moves it the
        /// opposite way.
        /// </summary>
        private static PdfPoint OffsetPoint(PdfPoint point, double distance, double angle)
        {
            double x = point.X + Math.Cos(angle) * distance;
            double y = point.Y + Math.Sin(angle) * distance;
            return new PdfPoint(x, y);
        }

        /// <summary>
        /// Fills the area between two circles by treating each as a 32-sided polygon. Sixteen
        /// wedges of pi/16 step from the axis direction by increasing angle and sixteen mirror them
        /// by decreasing angle, covering a full turn. Each wedge is a quad with color0 on circle 0
        /// and color1 on circle 1. Points are built in shading space and then transformed, so a
        /// skewing matrix turns circles into ellipses.
        /// </summary>
        private static void DrawRadialBand(PdfRenderingSurface surface, PdfMatrix matrix, PdfPoint center0, double radius0, double color0, PdfPoint center1, double radius1, double color1, BoundingBox bounds, byte[] buffer)
        {

            PdfPoint point00, point01, point10, point11, point30, point31, point20, point21;

            // Starting at the axis direction puts a wedge boundary on the line through both
            // centers; equal centers give Atan2(0, 0) = 0.
            double angle = Math.Atan2(center1.Y - center0.Y, center1.X - center0.X);
            double anglespan = Math.PI / 16;

            for (int i = 0; i < 16; i++)
            {
                point00 = OffsetPoint(center0, radius0, angle + i * anglespan);
                point01 = OffsetPoint(center0, radius0, angle + i * anglespan + anglespan);

                point10 = OffsetPoint(center1, radius1, angle + i * anglespan);
                point11 = OffsetPoint(center1, radius1, angle + i * anglespan + anglespan);

                point30 = OffsetPoint(center0, radius0, angle - i * anglespan);
                point31 = OffsetPoint(center0, radius0, angle - i * anglespan - anglespan);

                point20 = OffsetPoint(center1, radius1, angle - i * anglespan);
                point21 = OffsetPoint(center1, radius1, angle - i * anglespan - anglespan);

                point00 = matrix.TransformPoint(point00);
                point01 = matrix.TransformPoint(point01);

                point10 = matrix.TransformPoint(point10);
                point11 = matrix.TransformPoint(point11);

                point20 = matrix.TransformPoint(point20);
                point21 = matrix.TransformPoint(point21);

                point30 = matrix.TransformPoint(point30);
                point31 = matrix.TransformPoint(point31);

                FillQuad(surface, point00, point01, point10, point11, color0, color0, color1, color1, 3, bounds, buffer);
                FillQuad(surface, point30, point31, point20, point21, color0, color0, color1, color1, 3, bounds, buffer);
            }
        }
        /// <summary>
        /// Splits p0, p1, p2, p3 into triangles (p0, p2, p3) and (p0, p3, p1). This makes p0–p1 one
        /// side and p2–p3 the opposite side, and callers order their points to match. Rows have
        /// three columns, so dim must not exceed 3.
        /// </summary>
        private static void FillQuad(PdfRenderingSurface surface, PdfPoint p0, PdfPoint p1, PdfPoint p2, PdfPoint p3, double value0, double value1, double value2, double value3, int dim, BoundingBox bounds, byte[] buffer)
        {

            double[][] data = NewGrid<double>(4, 3);//0 = p0, 1 = p1, 2 = p2, 3 = p3

            data[0][0] = p0.X;
            data[0][1] = p0.Y;
            data[0][2] = value0;
            data[1][0] = p1.X;
            data[1][1] = p1.Y;
            data[1][2] = value1;
            data[2][0] = p2.X;
            data[2][1] = p2.Y;
            data[2][2] = value2;
            data[3][0] = p3.X;
            data[3][1] = p3.Y;
            data[3][2] = value3;

            FillTriangle(surface, data[0], data[2], data[3], dim, bounds, buffer);
            FillTriangle(surface, data[0], data[3], data[1], dim, bounds, buffer);
        }

        /// <summary>
        /// Clips the triangle to bounds, converts it to fixed point and scan-converts it from the
        /// topmost vertex down. One edge chain is walked forward in vertex order and the other
        /// backward. Rows from the top y up to but not including the bottom y are drawn, and each
        /// span runs from the left x up to but not including the right x.
        /// </summary>
        private static void FillTriangle(PdfRenderingSurface surface, double[] vertex0, double[] vertex1, double[] vertex2, int dim, BoundingBox bounds, byte[] buffer)
        {

            double[][] step1 = NewGrid<double>(7, MaxComponents);
            double[][] step2 = NewGrid<double>(7, MaxComponents);

            double left = bounds.X1;
            double top = bounds.Y1;
            double right = bounds.X2;
            double bottom = bounds.Y2;

            int[][] coordinates = NewGrid<int>(7, MaxComponents);

            int[][] incoord = NewGrid<int>(2, MaxComponents);
            int[][] outcoord = NewGrid<int>(2, MaxComponents);

            int minIndex;
            int outpos = 0;
            int inpos = 0;
            int index0 = 0;
            int index1 = 0;


            // Only the first dim entries are copied, so each vertex array needs at least dim
            // slots.
            Array.Copy(vertex0, step1[0], dim);
            Array.Copy(vertex1, step1[1], dim);
            Array.Copy(vertex2, step1[2], dim);

            //This is a poor software implementation for a clipping algorithm 
            //works only with connex shape when we want to ensure correct 
            //result
            int count;
            // The polygon alternates between step1 and step2, so after the fourth pass the result
            // is back in step1. Clipping a convex polygon against a half-plane keeps it convex, so
            // the two-chain scan below still applies.
            count = ClipPolygon(step1, step2, 3, dim, left, false, false);
            count = ClipPolygon(step2, step1, count, dim, right, false, true);
            count = ClipPolygon(step1, step2, count, dim, top, true, false);
            count = ClipPolygon(step2, step1, count, dim, bottom, true, true);

            // Fewer than three vertices means the triangle lies outside bounds or has collapsed.
            if (count < 3)
            {
                return;
            }
            int vertex;
            for (vertex = 0; vertex < count; vertex++)
            {
                // x is rounded to the nearest pixel and then scaled to 16.16, y is rounded to a
                // whole scanline, and components keep their fractions. Example: x 12.6 becomes 13
                // × 65536 = 851968, and component 127.5 becomes 8355840.
                coordinates[vertex][0] = (int)(Math.Floor(step1[vertex][0] + 0.5) * 65536);//16:16 fixpoint
                coordinates[vertex][1] = (int)(Math.Floor(step1[vertex][1] + 0.5));//n:0 fixpoint
                for (int component = 2; component < dim; component++)
                {
                    coordinates[vertex][component] = (int)(step1[vertex][component] * 65536);//16:16 fixpoint
                }
            }

            int maxIndex = minIndex = 0;

            for (vertex = 0; vertex < count; vertex++)
            {
                if (coordinates[vertex][1] < coordinates[minIndex][1])
                {
                    minIndex = vertex;
                }
                if (coordinates[vertex][1] > coordinates[maxIndex][1])
                {
                    maxIndex = vertex;
                }
            }
            // All vertices on one scanline means no area. This check also keeps FindNextEdge from
            // looping forever over equal y values.
            if (coordinates[maxIndex][1] - coordinates[minIndex][1] == 0)
            {
                return;
            }
            int y = coordinates[minIndex][1];
            // Edge 0 walks forward (+1) from the top vertex and edge 1 backward (-1). outpos and
            // inpos hold the lower vertex each edge ends at.
            int error = FindNextEdge(coordinates, count, minIndex, ref index0, ref outpos, 1);

            if (error == 1)
            {
                return;
            }

            error = FindNextEdge(coordinates, count, minIndex, ref index1, ref inpos, -1);

            if (error == 1)
            {
                return;
            }

            SetupEdge(coordinates, index0, outpos, incoord[0], outcoord[0], dim);
            SetupEdge(coordinates, index1, inpos, incoord[1], outcoord[1], dim);

            // Each pass draws one scanline and advances both edges a row. When y reaches a side's
            // lower vertex, that side moves on to its next edge. The loop ends when a side finds
            // no edge going further down, which happens at the bottom vertex.
            while (true)
            {
                int minx = incoord[0][0] >> 16;
                int maxx = incoord[1][0] >> 16;
                // Comparing full 16.16 values decides which edge is on the left, so spans are
                // always drawn left to right.
                if (incoord[0][0] < incoord[1][0])
                {
                    DrawSpan(surface, y, minx, maxx, incoord[0], 2, incoord[1], 2, dim - 2, buffer);
                }
                else
                {
                    DrawSpan(surface, y, maxx, minx, incoord[1], 2, incoord[0], 2, dim - 2, buffer);
                }
                StepEdge(incoord[0], outcoord[0], dim);
                StepEdge(incoord[1], outcoord[1], dim);
                y++;
                if (y >= coordinates[outpos][1])
                {
                    error = FindNextEdge(coordinates, count, outpos, ref index0, ref outpos, 1);
                    if (error == 1)
                    {
                        return;
                    }
                    SetupEdge(coordinates, index0, outpos, incoord[0], outcoord[0], dim);
                }
                if (y >= coordinates[inpos][1])
                {
                    error = FindNextEdge(coordinates, count, inpos, ref index1, ref inpos, -1);
                    if (error == 1)
                    {
                        return;
                    }
                    SetupEdge(coordinates, index1, inpos, incoord[1], outcoord[1], dim);
                }
            }
        }
        //This is not a general clipper, we use here the knowledge
        //that the input shape we want to clip is always clipped against a bounding box
        private static int ClipPolygon(double[][] input, double[][] output, int vertexCount, int dim, double limit, bool clipY, bool upper)
        {
            // One clipping pass against a single bounding line, over each edge from the previous
            // vertex to the current one. Endpoints are copied so ClipX or ClipY can replace the
            // outside end with the intersection without altering input. Inside to inside emits v1,
            // inside to outside emits the intersection, and outside to inside emits the
            // intersection then v1. Both outside emits nothing.
            double[] v0 = new double[MaxComponents];
            double[] v1 = new double[MaxComponents];

            // Starting from the last vertex makes the first edge the closing edge back to vertex
            // 0.
            int now = vertexCount - 1;

            int n;
            int nextnewcount = 0;
            for (n = 0; n < vertexCount; n++)
            {
                Array.Copy(input[now], v0, dim);
                Array.Copy(input[n], v1, dim);

                int result;
                if (clipY)
                {
                    result = ClipY(limit, upper, v0, v1, dim);
                }
                else
                {
                    result = ClipX(limit, upper, v0, v1, dim);
                }

                switch (result)
                {
                    case 0://Both vertices inside
                        //add v1 to face
                        Array.Copy(v1, output[nextnewcount++], dim);
                        break;
                    case 3://Intersection, in to out
                        //add the intersection
                        Array.Copy(v1, output[nextnewcount++], dim);
                        break;
                    case 2://Out - Intersection, out to in
                        //AddVertice the intersection
                        Array.Copy(v0, output[nextnewcount++], dim);

                        //add v1 to face
                        Array.Copy(v1, output[nextnewcount++], dim);
                        break;
                    default:
                        break;
                }
                now = n;
            }
            // The count can be 0 when every vertex is outside.
            return nextnewcount;
        }

        /// <summary>
        /// Outside means x &gt; limit when upper and x &lt; limit otherwise. When exactly one end
        /// is outside, it is overwritten with the intersection on x = limit, and y and every
        /// component are interpolated by the same ratio. The divisor cannot be zero, because one
        /// end is strictly beyond the limit and the other is not. Example: lower limit 0, v0.x 5
        /// and v1.x -5 give ratio 0.5, so v1 becomes the midpoint.
        /// </summary>
        private static int ClipX(double limit, bool upper, double[] v0, double[] v1, int dim)
        {
            double ratio;
            int i;

            bool v0outside = upper ? v0[0] > limit : v0[0] < limit;
            bool v1outside = upper ? v1[0] > limit : v1[0] < limit;

            if (v0outside == false && v1outside == false)
            {
                return 0;
            }
            if (v0outside == true && v1outside == true)
            {
                return 1;
            }

            if (v0outside == false)
            {
                ratio = (limit - v0[0]) / (v1[0] - v0[0]);
                v1[0] = limit;
                v1[1] = v0[1] + ratio * (v1[1] - v0[1]);
                for (i = 2; i < dim; i++)
                {
                    v1[i] = v0[i] + ratio * (v1[i] - v0[i]);
                }
                return 3;
            }
            else
            {
                ratio = (limit - v1[0]) / (v0[0] - v1[0]);
                v0[0] = limit;
                v0[1] = v1[1] + ratio * (v0[1] - v1[1]);
                for (i = 2; i < dim; i++)
                {
                    v0[i] = v1[i] + ratio * (v0[i] - v1[i]);
                }
                return 2;
            }
        }

        /// <summary>
        /// Same as ClipX for the line y = limit: y is set to the limit while x and the components
        /// are interpolated. Example: upper limit 100, v0.y 50 and v1.y 150 give ratio 0.5, so v1
        /// moves to y 100 halfway along.
        /// </summary>
        private static int ClipY(double limit, bool upper, double[] v0, double[] v1, int dim)
        {
            double ratio;
            int i;

            bool v0outside = upper ? v0[1] > limit : v0[1] < limit;
            bool v1outside = upper ? v1[1] > limit : v1[1] < limit;

            if (v0outside == false && v1outside == false)
            {
                return 0;
            }
            if (v0outside == true && v1outside == true)
            {
                return 1;
            }

            if (v0outside == false)
            {
                ratio = (limit - v0[1]) / (v1[1] - v0[1]);
                v1[0] = v0[0] + ratio * (v1[0] - v0[0]);
                v1[1] = limit;
                for (i = 2; i < dim; i++)
                {
                    v1[i] = v0[i] + ratio * (v1[i] - v0[i]);
                }
                return 3;
            }
            else
            {
                ratio = (limit - v1[1]) / (v0[1] - v1[1]);
                v0[0] = v1[0] + ratio * (v0[0] - v1[0]);
                v0[1] = limit;
                for (i = 2; i < dim; i++)
                {
                    v0[i] = v1[i] + ratio * (v0[i] - v1[i]);
                }
                return 2;
            }
        }

        /// <summary>
        /// Steps from start in direction (+1 or -1, wrapping at both ends), skipping neighbours on
        /// the same scanline. If the first vertex with a different y lies lower, that edge is
        /// returned through edgeStart and edgeEnd with result 0. If it lies higher, the chain has
        /// passed the bottom and 1 is returned.
        /// </summary>
        private static int FindNextEdge(int[][] vertices, int count, int start, ref int edgeStart, ref int edgeEnd, int direction)
        {
            int prev;

            while (true)
            {
                prev = start + direction;
                if (prev == count)
                {
                    prev = 0;
                }
                if (prev == -1)
                {
                    prev = count - 1;
                }
                if (vertices[prev][1] != vertices[start][1])
                {
                    break;
                }
                start = prev;
            }
            if (vertices[prev][1] > vertices[start][1])
            {
                edgeStart = start;
                edgeEnd = prev;
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Loads an edge's top values into incoords and per-scanline increments into outcoords,
        /// both in 16.16. Slot 1 (y) is skipped because the caller tracks y, and integer division
        /// truncates each step. Example: x from 10 to 20 over 5 rows is 655360 to 1310720, a step
        /// of 131072, or 2 pixels per row.
        /// </summary>
        private static void SetupEdge(int[][] vertices, int index0, int index1, int[] incoords, int[] outcoords, int dim)
        {
            // The swap makes index0 the upper end whatever order the caller uses. height is
            // positive because FindNextEdge only returns edges whose ends differ in y.
            if (vertices[index0][1] > vertices[index1][1])
            {
                int tmp = index0;
                index0 = index1;
                index1 = tmp;
            }

            int j;
            int height = vertices[index1][1] - vertices[index0][1];
            incoords[0] = vertices[index0][0];
            outcoords[0] = (vertices[index1][0] - vertices[index0][0]) / height;
            for (j = 2; j < dim; j++)
            {
                incoords[j] = vertices[index0][j];
                outcoords[j] = (vertices[index1][j] - vertices[index0][j]) / height;
            }
        }

        /// <summary>
        /// Moves an edge down one scanline by adding each increment, leaving slot 1 untouched.
        /// </summary>
        private static void StepEdge(int[] incoords, int[] outcoords, int dim)
        {
            incoords[0] += outcoords[0];
            for (int j = 2; j < dim; j++)
            {
                incoords[j] += outcoords[j];
            }
        }

        /// <summary>
        /// Writes row y from x0 up to but not including x1, interpolating componentCount values
        /// read from left and right at the given offsets. Each pixel gets the integer parts of its
        /// 16.16 values followed by alpha 255. Example: a component going from 0 to 255 × 65536
        /// over 255 pixels steps by 65536, so its byte rises by 1 per pixel.
        /// </summary>
        private static void DrawSpan(PdfRenderingSurface surface, int y, int x0, int x1, int[] left, int leftOffset, int[] right, int rightOffset, int componentCount, byte[] buffer)
        {
            int[] incoords = new int[32];
            int[] outcoords = new int[32];

            // The caller passes the left edge as x0, so width is never negative, and an empty span
            // returns before the divisions below.
            int width = x1 - x0;
            if (width == 0)
            {
                return;
            }
            int j;
            for (j = 0; j < componentCount; j++)
            {
                incoords[j] = left[leftOffset + j];
                outcoords[j] = (right[rightOffset + j] - left[leftOffset + j]) / width;
            }

            while (width-- > 0)
            {
                for (j = 0; j < componentCount; j++)
                {
                    buffer[j] = (byte)(incoords[j] >> 16);
                    incoords[j] += outcoords[j];
                }
                buffer[j] = 255;
                // Only the first componentCount + 1 bytes of the shared buffer are set for each
                // pixel.
                surface.SetPixel(x0 - surface.X, y - surface.Y, buffer, 0);
                x0++;
            }
        }
    }
}
