/*
 * Paints a rasterized path into a surface one pixel row at a time with anti-aliased coverage.
 * FillScanlines walks the rasterizer's subpixel rows, 15 per pixel row, and for each row adds span
 * contributions to an integer delta array through AddNonZeroSpans or AddEvenOddSpans, chosen by
 * fill mode. When the pixel row changes, AccumulateCoverage turns the deltas into per-pixel
 * coverage bytes by running sums, and PaintRow hands that coverage to the surface compositor. The
 * rasterizer's edge lists and row position are advanced as shared state inside the loop.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
    using System;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Rendering.Core;
    using Mivoza.Pdf.Rendering.RenderingSurfaces;

    class ScanlineFiller
    {
        /// <summary>
        /// The private constructor prevents instances; every member is static.
        /// </summary>
        ScanlineFiller() { }

        /// <summary>
        /// Entry point that forwards unchanged to FillScanlines.
        /// </summary>
        internal static void Fill(Rasterizer rasterizer, PdfFillMode fillMode,
            BoundingBox bounds, PdfRenderingSurface surface, byte[] color, bool fillFull)
        {
            FillScanlines(rasterizer, fillMode, bounds, surface, color, fillFull);
        }

        internal static void FillScanlines(Rasterizer rasterizer,
          PdfFillMode fillMode,
            BoundingBox bounds,
              PdfRenderingSurface surface,
                byte[] color,
                  bool fillFull)
        {
            int y, cellY, edgeIndex;
            // scanLine is scratch space used only by CompositeSpan. The pixel range below floors
            // subpixel x by 17 per pixel. For example, X1 = -1 gives (-1 - 16) / 17 = -1, where
            // plain -1 / 17 would truncate to 0. xEnd adds one so the rightmost partial pixel is
            // included.
            byte[] scanLine = new byte[256 * 256];
            // r_xStart
            int xStart = rasterizer.subPixelBounds.X1 < 0 ? (rasterizer.subPixelBounds.X1 - 17 + 1) / 17 : rasterizer.subPixelBounds.X1 / 17;
            // r_xEnd
            int xEnd = (rasterizer.subPixelBounds.X2 < 0 ? (rasterizer.subPixelBounds.X2 - 17 + 1) / 17 : rasterizer.subPixelBounds.X2 / 17) + 1;

            // r_xStartFixed
            int xStartFixed = xStart * 17;
            // offset is the index in coverage and deltas of the first visible pixel, bounds.X1,
            // and width is the visible pixel count, so painting starts at xStart + offset, which
            // equals bounds.X1.
            int offset = bounds.X1 - xStart;
            int width = bounds.X2 - bounds.X1;
            // With no edges, nothing is painted.
            if (rasterizer.edges.Count == 0)
            {
                return;
            }

            // These arrays have one slot past the pixel range, because a span ending in the last
            // cell also writes delta[endCell + 1].
            byte[] coverage = new byte[xEnd - xStart + 1];
            int[] deltas = new int[xEnd - xStart + 1];
            edgeIndex = 0;
            y = rasterizer.edges[0].firstRow;
            // y counts subpixel rows and is floored by 15 per pixel row, so cellY is the pixel row
            // that is currently being accumulated.
            cellY = y < 0 ? (y - 15 + 1) / 15 : y / 15;
            while (rasterizer.activeEdges.Count > 0 || edgeIndex < rasterizer.edges.Count)
            {
                int row = y < 0 ? (y - 15 + 1) / 15 : y / 15;
                // A pixel row is flushed only once y has moved into a different pixel row. Rows
                // outside the bounds never receive spans, so their deltas stay zero.
                if ((row != cellY) && ((cellY >= bounds.Y1) && (cellY < bounds.Y2)))
                {
                    AccumulateCoverage(coverage, deltas, offset + width, fillFull);
                    PaintRow(surface, xStart + offset, cellY, coverage, offset, width, color, scanLine);
                    // Only the summed prefix is cleared, ready for the next pixel row.
                    System.Array.Clear(deltas, 0, offset + width);
                }
                cellY = row;
                // edgeIndex is passed by ref, so the loop condition and the jump below read the
                // value as this call leaves it.
                rasterizer.MoveToRow(y, ref edgeIndex);
                if ((cellY >= bounds.Y1) && (cellY < bounds.Y2))
                {
                    if (fillMode == PdfFillMode.EvenOdd)
                    {
                        AddEvenOddSpans(rasterizer, deltas, xStartFixed);
                    }
                    else
                    {
                        AddNonZeroSpans(rasterizer, deltas, xStartFixed);
                    }
                }
                rasterizer.StepRow();
                // While edges are active, y advances one subpixel row. Otherwise y jumps to the
                // next pending edge's first row, skipping empty rows, and the next iteration
                // flushes the previous row if the jump crossed a pixel row.
                if (rasterizer.activeEdges.Count > 0)
                {
                    y++;
                }
                else if (edgeIndex < rasterizer.edges.Count)
                {
                    y = rasterizer.edges[edgeIndex].firstRow;
                }
            }
            // The last pending row is not flushed inside the loop, so it is flushed here.
            if ((cellY >= bounds.Y1) && (cellY < bounds.Y2))
            {
                AccumulateCoverage(coverage, deltas, offset + width, fillFull);
                PaintRow(surface, xStart + offset, cellY, coverage, offset, width, color, scanLine);
            }
        }

        /// <summary>
        /// Keeps a running winding count. A span opens where the count leaves zero and closes where
        /// it returns to zero. Each span is written as cell-relative deltas whose running sum gives
        /// the covered subpixels per pixel.
        /// </summary>
        internal static void AddNonZeroSpans(Rasterizer rasterizer, int[] delta, int x_start)
        {
            int winding = 0;
            int spanStart = 0;
            for (int index = 0; index < rasterizer.activeEdges.Count; index++)
            {
                if (winding == 0)
                {
                    if ((winding + rasterizer.activeEdges[index].direction) != 0)
                    {
                        spanStart = rasterizer.activeEdges[index].x;
                    }
                }
                if ((winding != 0) && ((winding + rasterizer.activeEdges[index].direction) == 0))
                {
                    int startCell;
                    int startRemainder;
                    int endCell;
                    int endRemainder;
                    int x0 = spanStart;
                    int x1 = rasterizer.activeEdges[index].x;
                    if (x0 != x1)
                    {
                        x0 -= x_start;
                        x1 -= x_start;
                        startCell = x0 / 17;
                        startRemainder = x0 % 17;
                        endCell = x1 / 17;
                        endRemainder = x1 % 17;
                        // When a span starts and ends in the same cell, for example x0 = 3 and x1
                        // = 10, the cell gains 7 and the following cell loses 7.
                        if (startCell == endCell)
                        {
                            delta[startCell] += endRemainder - startRemainder;
                            delta[startCell + 1] += startRemainder - endRemainder;
                        }
                        else
                        {
                            // For example, with x0 = 5 and x1 = 40, the deltas are 12, 5, -11 and
                            // -6 in cells 0 to 3. Their running sums are 12, 17, 6 and 0, which
                            // match subpixels 5–16, all of 17–33, and 34–39.
                            delta[startCell] += 17 - startRemainder;
                            delta[startCell + 1] += startRemainder;
                            delta[endCell] += endRemainder - 17;
                            delta[endCell + 1] += -endRemainder;
                        }
                    }
                }
                winding += rasterizer.activeEdges[index].direction;
            }
        }

        /// <summary>
        /// Ignores edge direction and pairs the active edges in order, so the first and second
        /// edges bound a span, then the third and fourth, and so on. The spans are encoded the same
        /// way as in AddNonZeroSpans.
        /// </summary>
        internal static void AddEvenOddSpans(Rasterizer rasterizer, int[] delta, int x_start)
        {
            bool inside = false;
            int spanStart = 0;
            for (int index = 0; index < rasterizer.activeEdges.Count; index++)
            {
                if (!inside)
                {
                    spanStart = rasterizer.activeEdges[index].x;
                }
                else
                {
                    int startCell;
                    int startRemainder;
                    int endCell;
                    int endRemainder;
                    int x0 = spanStart;
                    int x1 = rasterizer.activeEdges[index].x;
                    if (x0 != x1)
                    {
                        x0 -= x_start;
                        x1 -= x_start;
                        startCell = x0 / 17;
                        startRemainder = x0 % 17;
                        endCell = x1 / 17;
                        endRemainder = x1 % 17;
                        if (startCell == endCell)
                        {
                            delta[startCell] += endRemainder - startRemainder;
                            delta[startCell + 1] += startRemainder - endRemainder;
                        }
                        else
                        {
                            delta[startCell] += 17 - startRemainder;
                            delta[startCell + 1] += startRemainder;
                            delta[endCell] += endRemainder - 17;
                            delta[endCell + 1] += -endRemainder;
                        }
                    }
                }
                inside = !inside;
            }
        }

        /// <summary>
        /// Turns deltas into coverage by a running sum over the first n cells. One subpixel row
        /// adds at most 17 per pixel, so 15 rows reach 17 × 15 = 255, the largest byte.
        /// </summary>
        internal static void AccumulateCoverage(byte[] target, int[] delta, int n, bool fillFull)
        {
            int sum = 0;
            int deltaIndex = 0;
            int i = 0;
            if (fillFull)
            {
                // fillFull ignores the deltas and marks every cell fully covered.
                while (n-- > 0)
                {
                    target[i++] = 255;
                }
                return;
            }
            while (n-- > 0)
            {
                sum += delta[deltaIndex++];
                target[i++] = (byte)sum;
            }
        }

        internal static void PaintRow(PdfRenderingSurface surface, int x, int cy,
            byte[] bitmap, int offset, int width,
            byte[] color, byte[] scanLine)
        {
            // A non-null color fills the span with that color. A null color composites the
            // coverage through the scanLine scratch buffer instead.
            if (color != null)
            {
                SurfaceCompositor.FillSpan(surface, x, cy, bitmap, offset,
                    surface.BuildControl, width, color);
            }
            else
            {
                SurfaceCompositor.CompositeSpan(surface, x, cy, bitmap, offset, 1, width, 255, scanLine);
            }
        }
    }
}
