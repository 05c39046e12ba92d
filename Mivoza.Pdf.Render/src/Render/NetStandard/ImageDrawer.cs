/*
 * Draws a raster image into a rendering surface under a PDF matrix, one device row at a time. Draw
 * snaps axis-aligned matrices to whole pixels and decides between bilinear and nearest-pixel
 * sampling. It inverts the image-to-device mapping into 16.16 fixed-point step values. It then
 * picks a row routine from the destination's component count, the image's component count, the
 * smoothing flag and whether a mask color was given. Each row routine walks the row's device
 * pixels, moves the source position by the per-pixel step, skips samples that land outside the
 * image, and blends into the destination. All working buffers are local to each call, so no state
 * is carried between draws.
 */
using System;

using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;

namespace Mivoza.Pdf.Render.NetStandard {

    /// <summary>
    /// Has no fields and an empty constructor; all of its work is done by static methods, with Draw
    /// as the entry point.
    /// </summary>
    internal class ImageDrawer {

        #region Public constructors

        public ImageDrawer () { }

        #endregion


        #region Private methods

        /// <summary>
        /// Moves from start toward end by weight, a fraction in 16.16 fixed point where 65536 would
        /// be the whole distance. With 8-bit channel values the difference is at most ±255 and the
        /// weight is below 65536, so the product stays under 2^24 and cannot overflow an int.
        /// </summary>
        private static int Lerp16 (int start, int end, int weight) {
            // Multiplication binds tighter than the shift, so the full product is shifted.
            // Example: start 100, end 200, weight 32768 gives 100 + (100 × 32768 >> 16) = 150. The
            // arithmetic shift rounds toward negative infinity, so start 10, end 0, weight 1
            // already gives 9.
            return start + ((end - start) * weight >> 16);
        }

        /// <summary>
        /// Bilinear interpolation: it blends the top pair and the bottom pair by fractionX, then
        /// blends those two results by fractionY. Example: corners 0, 100, 100, 200 with both
        /// fractions at 32768 give top 50, bottom 150 and a result of 100.
        /// </summary>
        private static int Bilerp (int topLeft, int topRight, int bottomLeft, int bottomRight, int fractionX, int fractionY) {
            return Lerp16(Lerp16(topLeft, topRight, fractionX), Lerp16(bottomLeft, bottomRight, fractionX), fractionY);
        }

        /// <summary>
        /// Convenience overload that writes the sample to the start of the pixel buffer.
        /// </summary>
        private static void GetClampedPixel (PdfRenderingSurface image, int width, int height, int components, int column, int row, byte[] pixel) {
            GetClampedPixel(image, width, height, components, column, row, pixel, 0);
        }

        /// <summary>
        /// Reads one pixel with its coordinates pinned to the image, so the right and bottom
        /// neighbours used by bilinear sampling repeat the edge pixel instead of reading past the
        /// last row or column.
        /// </summary>
        private static void GetClampedPixel (PdfRenderingSurface image, int width, int height, int components, int column, int row, byte[] pixel, int offset) {
            if (column < 0) { column = 0; }
            if (row < 0) { row = 0; }
            if (column >= width) { column = width - 1; }
            if (row >= height) { row = height - 1; }
            // Pixels are addressed as a single row-major index, row × width + column, and the
            // pixel is written into the buffer at offset.
            int locked = image.GetNthPixel(row * width + column, pixel, offset);
        }

        /// <summary>
        /// Bilinear sampling with a constant opacity (1–254 when reached through
        /// DrawSmoothColorRow). Each device pixel gets the blend source + destination × (255 −
        /// source alpha), where source means the interpolated image value scaled by opacity.
        /// </summary>
        private static void DrawSmoothColorWithOpacity (PdfRenderingSurface destination, int x, int y, PdfRenderingSurface image, int sourceX, int sourceY, int stepX, int stepY, int count, int opacity, bool isRectilinear) {
            int currentFormat;
            // Buffers are sized by the destination's component count, and the same count is used
            // when reading image pixels. The last component is treated as alpha.
            int components = destination.BuildControl;
            byte[] containers = new byte[components];
            byte[] subtables = new byte[components];
            byte[] oldToken = new byte[components];
            byte[] entities = new byte[components];
            byte[] destinationPixel = new byte[components];
            // Linear index of the first device pixel inside the destination surface. The
            // destination's own X and Y origin is subtracted so that x and y can be given in
            // device coordinates.
            int destinationIndex = ((y - destination.Y) * destination.Width) + (x - destination.X);
            int interval;
            int dependencyFilter;
            int fractionY, sourceColumn, sourceRow, fractionX;

            int imageWidth = image.Width;
            int imageHeight = image.Height;
            while (count-- > 0) {
                // The source position is 16.16 fixed point, so shifting by 16 gives the integer
                // column and row. The low 16 bits, taken below, are the interpolation fractions.
                sourceColumn = sourceX >> 16;
                sourceRow = sourceY >> 16;
                // Samples whose integer position falls outside the image leave the destination
                // pixel untouched. The index and source position are still advanced at the bottom
                // of the loop, so later pixels stay aligned.
                if (sourceColumn >= 0) {
                    if (sourceColumn < imageWidth) {
                        if (sourceRow >= 0) {
                            if (sourceRow < imageHeight) {
                                int browserTracking = destination.GetNthPixel(destinationIndex, destinationPixel, 0);
                                fractionX = sourceX & 0xFFFF;
                                fractionY = sourceY & 0xFFFF;
                                // The four neighbours are read as top-left, top-right, bottom-left
                                // and bottom-right, matching the argument order that Bilerp
                                // expects.
                                GetClampedPixel(image, imageWidth, imageHeight, components, sourceColumn, sourceRow, containers);
                                GetClampedPixel(image, imageWidth, imageHeight, components, sourceColumn + 1, sourceRow, subtables);
                                GetClampedPixel(image, imageWidth, imageHeight, components, sourceColumn, sourceRow + 1, oldToken);
                                GetClampedPixel(image, imageWidth, imageHeight, components, sourceColumn + 1, sourceRow + 1, entities);
                                // The interpolated alpha is scaled by opacity, and its complement
                                // weights the existing destination value. An alpha of 0 therefore
                                // keeps the destination as it was, apart from rounding.
                                interval = Bilerp(containers[components - 1], subtables[components - 1], oldToken[components - 1], entities[components - 1], fractionX, fractionY);
                                dependencyFilter = 255 - ColorMath.Multiply(interval, opacity);
                                // The loop covers every component, alpha included, so the stored
                                // alpha becomes source alpha + destination alpha × (255 − source
                                // alpha).
                                for (currentFormat = 0; currentFormat < components; currentFormat++) {
                                    interval = Bilerp(containers[currentFormat], subtables[currentFormat], oldToken[currentFormat], entities[currentFormat], fractionX, fractionY);
                                    destinationPixel[currentFormat] = (byte)(ColorMath.Multiply(interval, opacity) + ColorMath.Multiply(destinationPixel[currentFormat], dependencyFilter));
                                }
                                destination.SetNthPixel(destinationIndex, destinationPixel, 0);
                            }
                        }
                    }
                }
                // These run for every device pixel, whether it was drawn or skipped, so the next
                // iteration lines up with the next device pixel and source step.
                destinationIndex++;
                sourceX += stepX;
                sourceY += stepY;
            }
        }

        /// <summary>
        /// Bilinear sampling of a two-component image (gray, then alpha) with constant opacity. The
        /// gray value is spread over the destination's first three components and alpha goes to the
        /// fourth. Draw only selects this path when the destination has 4 components, which covers
        /// the writes to indexes 0 to 3.
        /// </summary>
        private static void DrawSmoothGrayAlphaWithOpacity (PdfRenderingSurface destination, int x, int y, PdfRenderingSurface image, int sourceX, int sourceY, int stepX, int stepY, int count, int opacity, bool isRectilinear) {
            int components = destination.BuildControl;
            byte[] containers = new byte[2];
            byte[] subtables = new byte[2];
            byte[] oldToken = new byte[2];
            byte[] entities = new byte[2];
            byte[] destinationPixel = new byte[components];
            int destinationIndex = ((y - destination.Y) * destination.Width) + (x - destination.X);
            // The four image buffers hold two bytes each, matching the gray and alpha pair read
            // for every neighbour.
            int interval, loadingItems, dependencyFilter;
            int sourceColumn, sourceRow, fractionX, fractionY;

            int imageWidth = image.Width;
            int imageHeight = image.Height;
            while (count-- > 0) {
                sourceColumn = sourceX >> 16; sourceRow = sourceY >> 16;
                if (sourceColumn >= 0) {
                    if (sourceColumn < imageWidth) {
                        if (sourceRow >= 0) {
                            if (sourceRow < imageHeight) {
                                destination.GetNthPixel(destinationIndex, destinationPixel, 0);
                                fractionX = sourceX & 0xFFFF;
                                fractionY = sourceY & 0xFFFF;
                                GetClampedPixel(image, imageWidth, imageHeight, 2, sourceColumn, sourceRow, containers);
                                GetClampedPixel(image, imageWidth, imageHeight, 2, sourceColumn + 1, sourceRow, subtables);
                                GetClampedPixel(image, imageWidth, imageHeight, 2, sourceColumn, sourceRow + 1, oldToken);
                                GetClampedPixel(image, imageWidth, imageHeight, 2, sourceColumn + 1, sourceRow + 1, entities);
                                // Alpha is interpolated first, because its opacity-scaled
                                // complement weights every destination component below.
                                dependencyFilter = Bilerp(containers[1], subtables[1], oldToken[1], entities[1], fractionX, fractionY);
                                interval = 255 - ColorMath.Multiply(dependencyFilter, opacity);
                                // The interpolated gray is scaled by opacity once and reused for
                                // all three color components.
                                loadingItems = Bilerp(containers[0], subtables[0], oldToken[0], entities[0], fractionX, fractionY);
                                loadingItems = ColorMath.Multiply(loadingItems, opacity);
                                destinationPixel[0] = (byte)(loadingItems + ColorMath.Multiply(destinationPixel[0], interval));
                                destinationPixel[1] = (byte)(loadingItems + ColorMath.Multiply(destinationPixel[1], interval));
                                destinationPixel[2] = (byte)(loadingItems + ColorMath.Multiply(destinationPixel[2], interval));
                                // Destination alpha follows the same source-over form, using the
                                // opacity-scaled interpolated alpha as the source term.
                                destinationPixel[3] = (byte)(ColorMath.Multiply(dependencyFilter, opacity) + ColorMath.Multiply(destinationPixel[3], interval));
                                destination.SetNthPixel(destinationIndex, destinationPixel, 0);
                            }
                        }
                    }
                }
                destinationIndex++;
                sourceX += stepX;
                sourceY += stepY;
            }
        }

        /// <summary>
        /// Nearest-pixel sampling with constant opacity. This variant mixes in floating point,
        /// source × f + destination × (1 − f). Unlike the other opacity paths, the source color is
        /// weighted by f instead of being added whole.
        /// </summary>
        private static void DrawColorWithOpacity (PdfRenderingSurface destination, int x, int y, PdfRenderingSurface image, int sourceX, int sourceY, int stepX, int stepY, int count, int opacity, bool isRectilinear) {
            int currentFormat;
            int components = destination.BuildControl;
            byte[] containers = new byte[components];
            byte[] destinationPixel = new byte[components];
            int destinationIndex = ((y - destination.Y) * destination.Width) + (x - destination.X);
            int sourceColumn, sourceRow;

            int imageWidth = image.Width;
            int imageHeight = image.Height;
            while (count-- > 0) {
                sourceColumn = sourceX >> 16; sourceRow = sourceY >> 16;
                if (sourceColumn >= 0) {
                    if (sourceColumn < imageWidth) {
                        if (sourceRow >= 0) {
                            if (sourceRow < imageHeight) {
                                int visualUser = destination.GetNthPixel(destinationIndex, destinationPixel, 0);
                                // Reads only the single pixel the source position falls in; the
                                // fractional bits are ignored.
                                int browserTracking = image.GetNthPixel((sourceRow * imageWidth) + sourceColumn, containers, 0);
                                // A fully transparent source pixel is skipped entirely, with no
                                // read-modify-write of the destination.
                                if (containers[components - 1] > 0) {
                                    // The opacity × alpha product is divided by 255 in integer
                                    // arithmetic before the floating-point division. Example:
                                    // opacity 200 and alpha 100 give 20000 / 255 = 78, and 78 /
                                    // 255.0 ≈ 0.306.
                                    double localSession = (opacity * containers[components - 1] / 255) / 255.0;
                                    for (currentFormat = 0; currentFormat < components; currentFormat++) {
                                        // The cast to byte truncates. Example: f = 128 / 255.0 ≈
                                        // 0.502, source 200 and destination 0 give about 100.39,
                                        // which is stored as 100. Alpha is mixed the same way as
                                        // the color components.
                                        destinationPixel[currentFormat] = (byte)(containers[currentFormat] * localSession + destinationPixel[currentFormat] * (1.0 - localSession));
                                    }
                                    destination.SetNthPixel(destinationIndex, destinationPixel, 0);
                                }
                            }
                        }
                    }
                }
                destinationIndex++;
                sourceX += stepX;
                sourceY += stepY;
            }
        }

        /// <summary>
        /// Nearest-pixel version of the gray-plus-alpha opacity path. The gray sample is repeated
        /// into the three color components of a 4-component destination, and alpha goes to the
        /// fourth.
        /// </summary>
        private static void DrawGrayAlphaWithOpacity (PdfRenderingSurface destination, int x, int y, PdfRenderingSurface image, int sourceX, int sourceY, int stepX, int stepY, int count, int opacity, bool isRectilinear) {
            byte[] containers = new byte[2];
            byte[] destinationPixel = new byte[4];
            int destinationIndex = ((y - destination.Y) * destination.Width) + (x - destination.X);
            int interval, loadingItems, sourceColumn, sourceRow;

            int imageWidth = image.Width;
            int imageHeight = image.Height;
            while (count-- > 0) {
                sourceColumn = sourceX >> 16; sourceRow = sourceY >> 16;
                if (sourceColumn >= 0) {
                    if (sourceColumn < imageWidth) {
                        if (sourceRow >= 0) {
                            if (sourceRow < imageHeight) {
                                destination.GetNthPixel(destinationIndex, destinationPixel, 0);
                                int resourceObject = image.GetNthPixel((sourceRow * imageWidth) + sourceColumn, containers, 0);
                                // Complement of the opacity-scaled source alpha; it weights every
                                // existing destination component.
                                loadingItems = 255 - ColorMath.Multiply(containers[1], opacity);
                                // Opacity-scaled gray, added unchanged to each color component.
                                interval = ColorMath.Multiply(containers[0], opacity);
                                destinationPixel[0] = (byte)(interval + ColorMath.Multiply(destinationPixel[0], loadingItems));
                                destinationPixel[1] = (byte)(interval + ColorMath.Multiply(destinationPixel[1], loadingItems));
                                destinationPixel[2] = (byte)(interval + ColorMath.Multiply(destinationPixel[2], loadingItems));
                                destinationPixel[3] = (byte)(ColorMath.Multiply(containers[1], opacity) + ColorMath.Multiply(destinationPixel[3], loadingItems));
                                destination.SetNthPixel(destinationIndex, destinationPixel, 0);
                            }
                        }
                    }
                }
                destinationIndex++;
                sourceX += stepX;
                sourceY += stepY;
            }
        }

        /// <summary>
        /// Bilinear sampling at full opacity. Each component becomes interpolated source +
        /// destination × (255 − interpolated source alpha), with alpha taken from the last
        /// component.
        /// </summary>
        private static void DrawSmoothColorOpaque (PdfRenderingSurface destination, int x, int y, PdfRenderingSurface image, int sourceX, int sourceY, int stepX, int stepY, int count, bool isRectilinear) {
            int currentFormat;
            int components = destination.BuildControl;
            byte[] containers = new byte[components];
            byte[] subtables = new byte[components];
            byte[] oldToken = new byte[components];
            byte[] entities = new byte[components];
            byte[] destinationPixel = new byte[components];
            int destinationIndex = ((y - destination.Y) * destination.Width) + (x - destination.X);
            int interval;
            int loadingItems;
            int fractionY, sourceColumn, sourceRow, fractionX;

            int imageWidth = image.Width;
            int imageHeight = image.Height;
            while (count-- > 0) {
                sourceColumn = sourceX >> 16;
                sourceRow = sourceY >> 16;
                if (sourceColumn >= 0) {
                    if (sourceColumn < imageWidth) {
                        if (sourceRow >= 0) {
                            if (sourceRow < imageHeight) {
                                int compactColumns = destination.GetNthPixel(destinationIndex, destinationPixel, 0);
                                fractionX = sourceX & 0xFFFF;
                                fractionY = sourceY & 0xFFFF;
                                GetClampedPixel(image, imageWidth, imageHeight, components, sourceColumn, sourceRow, containers);
                                GetClampedPixel(image, imageWidth, imageHeight, components, sourceColumn + 1, sourceRow, subtables);
                                GetClampedPixel(image, imageWidth, imageHeight, components, sourceColumn, sourceRow + 1, oldToken);
                                GetClampedPixel(image, imageWidth, imageHeight, components, sourceColumn + 1, sourceRow + 1, entities);
                                // The weight for the existing pixel comes from the interpolated
                                // alpha alone, because opacity is full on this path.
                                loadingItems = 255 - Bilerp(containers[components - 1], subtables[components - 1], oldToken[components - 1], entities[components - 1], fractionX, fractionY);
                                for (currentFormat = 0; currentFormat < components; currentFormat++) {
                                    interval = Bilerp(containers[currentFormat], subtables[currentFormat], oldToken[currentFormat], entities[currentFormat], fractionX, fractionY);
                                    destinationPixel[currentFormat] = (byte)(interval + ColorMath.Multiply(destinationPixel[currentFormat], loadingItems));
                                }
                                destination.SetNthPixel(destinationIndex, destinationPixel, 0);
                            }
                        }
                    }
                }
                destinationIndex++;
                sourceX += stepX;
                sourceY += stepY;
            }
        }

        /// <summary>
        /// Full-opacity bilinear path for a gray-plus-alpha image drawn into a 4-component
        /// destination.
        /// </summary>
        private static void DrawSmoothGrayAlphaOpaque (PdfRenderingSurface destination, int x, int y, PdfRenderingSurface image, int sourceX, int sourceY, int stepX, int stepY, int count, bool isRectilinear) {
            byte[] containers = new byte[2];
            byte[] subtables = new byte[2];
            byte[] oldToken = new byte[2];
            byte[] entities = new byte[2];
            byte[] destinationPixel = new byte[4];
            int destinationIndex = ((y - destination.Y) * destination.Width) + (x - destination.X);
            int interval, condition, loadingItems;
            int sourceColumn, sourceRow, fractionX, fractionY;

            int imageWidth = image.Width;
            int imageHeight = image.Height;
            while (count-- > 0) {
                sourceColumn = sourceX >> 16; sourceRow = sourceY >> 16;
                if (sourceColumn >= 0) {
                    if (sourceColumn < imageWidth) {
                        if (sourceRow >= 0) {
                            if (sourceRow < imageHeight) {
                                int outputQuery = destination.GetNthPixel(destinationIndex, destinationPixel, 0);
                                fractionX = sourceX & 0xFFFF;
                                fractionY = sourceY & 0xFFFF;
                                GetClampedPixel(image, imageWidth, imageHeight, 2, sourceColumn, sourceRow, containers);
                                GetClampedPixel(image, imageWidth, imageHeight, 2, sourceColumn + 1, sourceRow, subtables);
                                GetClampedPixel(image, imageWidth, imageHeight, 2, sourceColumn, sourceRow + 1, oldToken);
                                GetClampedPixel(image, imageWidth, imageHeight, 2, sourceColumn + 1, sourceRow + 1, entities);
                                // Interpolated alpha; its complement weights the destination, and
                                // the alpha itself becomes the source term for the alpha
                                // component.
                                interval = Bilerp(containers[1], subtables[1], oldToken[1], entities[1], fractionX, fractionY);
                                loadingItems = 255 - interval;
                                // Interpolated gray, written into the first three destination
                                // components.
                                condition = Bilerp(containers[0], subtables[0], oldToken[0], entities[0], fractionX, fractionY);
                                destinationPixel[0] = (byte)(condition + ColorMath.Multiply(destinationPixel[0], loadingItems));
                                destinationPixel[1] = (byte)(condition + ColorMath.Multiply(destinationPixel[1], loadingItems));
                                destinationPixel[2] = (byte)(condition + ColorMath.Multiply(destinationPixel[2], loadingItems));
                                destinationPixel[3] = (byte)(interval + ColorMath.Multiply(destinationPixel[3], loadingItems));
                                destination.SetNthPixel(destinationIndex, destinationPixel, 0);
                            }
                        }
                    }
                }
                destinationIndex++;
                sourceX += stepX;
                sourceY += stepY;
            }
        }

        /// <summary>
        /// Nearest-pixel drawing at full opacity that works on the whole row at once. It reads the
        /// destination span, changes it in a local buffer and writes it back in one call.
        /// </summary>
        private static void DrawColorOpaque (PdfRenderingSurface destination, int x, int y, PdfRenderingSurface image, int sourceX, int sourceY, int stepX, int stepY, int count, bool isRectilinear) {
            int currentFormat;
            int components = destination.BuildControl;
            // Sized by the image's component count. Only the first `components` bytes are used, so
            // the image must carry at least as many components as the destination.
            byte[] containers = new byte[image.BuildControl];
            // Holds count destination pixels back to back; each pixel takes `components` bytes.
            byte[] propStoreParts = new byte[components * count];
            int propertyRespond = 0;
            // Reads the span starting at the destination-relative position, so skipped pixels are
            // written back unchanged by SetSpan.
            destination.GetSpan(x - destination.X, y - destination.Y, count, propStoreParts, 0);
            int interval, sourceColumn, sourceRow;

            // A separate counter is used so count keeps its value for the SetSpan call after the
            // loop.
            int flagsAdapter = count;
            int imageWidth = image.Width;
            int imageHeight = image.Height;
            int addValue = 0;
            while (flagsAdapter-- > 0) {
                sourceColumn = sourceX >> 16; sourceRow = sourceY >> 16;
                if (sourceColumn >= 0) {
                    if (sourceColumn < imageWidth) {
                        if (sourceRow >= 0) {
                            if (sourceRow < imageHeight) {
                                int stackOverview = image.GetNthPixel((sourceRow * imageWidth) + sourceColumn, containers, 0);
                                // Complement of the source alpha, which is the last component. It
                                // picks one of three cases for the pixel.
                                interval = 255 - containers[components - 1];
                                // Alpha 255: the source pixel replaces the destination bytes
                                // outright.
                                if (interval == 0) {
                                    Array.Copy(containers, 0, propStoreParts, propertyRespond, components);
                                }
                                else if (interval < 255) {
                                    for (currentFormat = 0; currentFormat < components; currentFormat++) {
                                        addValue = containers[currentFormat] + ColorMath.Multiply(propStoreParts[propertyRespond + currentFormat], interval);
                                        propStoreParts[propertyRespond + currentFormat] = (byte)addValue;
                                    }
                                }
                            }
                        }
                    }
                }
                // Moves to the next pixel's bytes in the span buffer, whether this pixel was drawn
                // or not.
                propertyRespond += components;
                sourceX += stepX;
                sourceY += stepY;
            }
            // Writes the whole row back, including the untouched pixels.
            destination.SetSpan(x - destination.X, y - destination.Y, count, propStoreParts, 0);
        }

        /// <summary>
        /// Nearest-pixel, full-opacity drawing of a gray-plus-alpha image into a 4-component
        /// destination.
        /// </summary>
        private static void DrawGrayAlphaOpaque (PdfRenderingSurface destination, int x, int y, PdfRenderingSurface image, int sourceX, int sourceY, int stepX, int stepY, int count, bool isRectilinear) {
            byte[] containers = new byte[2];
            byte[] destinationPixel = new byte[4];
            int destinationIndex = ((y - destination.Y) * destination.Width) + (x - destination.X);
            int interval, sourceColumn, sourceRow;

            int imageWidth = image.Width;
            int imageHeight = image.Height;
            while (count-- > 0) {
                sourceColumn = sourceX >> 16; sourceRow = sourceY >> 16;
                if (sourceColumn >= 0) {
                    if (sourceColumn < imageWidth) {
                        if (sourceRow >= 0) {
                            if (sourceRow < imageHeight) {
                                destination.GetNthPixel(destinationIndex, destinationPixel, 0);
                                int tabsOptions = image.GetNthPixel((sourceRow * imageWidth) + sourceColumn, containers, 0);
                                // Complement of the source alpha, used to weight all four existing
                                // destination components.
                                interval = 255 - containers[1];
                                destinationPixel[0] = (byte)(containers[0] + ColorMath.Multiply(destinationPixel[0], interval));
                                destinationPixel[1] = (byte)(containers[0] + ColorMath.Multiply(destinationPixel[1], interval));
                                destinationPixel[2] = (byte)(containers[0] + ColorMath.Multiply(destinationPixel[2], interval));
                                destinationPixel[3] = (byte)(containers[1] + ColorMath.Multiply(destinationPixel[3], interval));
                                destination.SetNthPixel(destinationIndex, destinationPixel, 0);
                            }
                        }
                    }
                }
                destinationIndex++;
                sourceX += stepX;
                sourceY += stepY;
            }
        }

        /// <summary>
        /// Bilinear drawing of a one-component image used as coverage for a solid mask color. The
        /// interpolated coverage, combined with the mask color's last component, decides how far
        /// each destination pixel moves toward that color.
        /// </summary>
        private static void DrawSmoothMask (PdfRenderingSurface destination, int x, int y, PdfRenderingSurface image, int sourceX, int sourceY, int stepX, int stepY, int count, byte[] maskColor, int maskColorOffset, bool isRectilinear) {
            int currentFormat;
            int components = destination.BuildControl;
            // The mask color's last component, read at maskColorOffset + components − 1. It scales
            // the coverage of every pixel in the row.
            int loadFrame = maskColor[maskColorOffset + components - 1];
            // One byte per neighbour: the four single-component samples are packed at offsets 0 to
            // 3 of this buffer, in the order Bilerp expects.
            byte[] containers = new byte[4];
            byte[] destinationPixel = new byte[components];
            int destinationIndex = ((y - destination.Y) * destination.Width) + (x - destination.X);
            int previousRoot;
            int fractionY, sourceColumn, sourceRow, fractionX;

            int imageWidth = image.Width;
            int imageHeight = image.Height;
            while (count-- > 0) {
                sourceColumn = sourceX >> 16; sourceRow = sourceY >> 16;
                // Combined bounds test with the same effect as the nested checks in the other
                // routines: only samples inside the image are drawn.
                if ((sourceColumn >= 0) && (sourceColumn < imageWidth)) {
                    if ((sourceRow >= 0) && (sourceRow < imageHeight)) {
                        int compactColumns = destination.GetNthPixel(destinationIndex, destinationPixel, 0);
                        fractionX = sourceX & 0xFFFF;
                        fractionY = sourceY & 0xFFFF;
                        GetClampedPixel(image, imageWidth, imageHeight, 1, sourceColumn, sourceRow, containers, 0);
                        GetClampedPixel(image, imageWidth, imageHeight, 1, sourceColumn + 1, sourceRow, containers, 1);
                        GetClampedPixel(image, imageWidth, imageHeight, 1, sourceColumn, sourceRow + 1, containers, 2);
                        GetClampedPixel(image, imageWidth, imageHeight, 1, sourceColumn + 1, sourceRow + 1, containers, 3);
                        // The interpolated coverage is passed through ColorMath.Widen and then
                        // ColorMath.Scale with the mask color's last component. The result is the
                        // mixing weight for every component of this pixel.
                        previousRoot = ColorMath.Scale(
                            ColorMath.Widen(Bilerp(containers[0], containers[1], containers[2], containers[3], fractionX, fractionY)), loadFrame);

                        // Every component except the last is mixed between the mask color and the
                        // existing value by that weight.
                        for (currentFormat = 0; currentFormat < components - 1; currentFormat++) {
                            destinationPixel[currentFormat] = (byte)ColorMath.Lerp(maskColor[maskColorOffset + currentFormat], destinationPixel[currentFormat], previousRoot);
                        }
                        // After the loop the index points at the last component, which is mixed
                        // with 255 instead of a mask color value.
                        destinationPixel[currentFormat] = (byte)ColorMath.Lerp(255, destinationPixel[currentFormat], previousRoot);
                        destination.SetNthPixel(destinationIndex, destinationPixel, 0);
                    }
                }
                destinationIndex++;
                sourceX += stepX;
                sourceY += stepY;
            }
        }

        /// <summary>
        /// Nearest-pixel version of the mask drawing. It reads the row's destination pixels in one
        /// call, mixes them in a local buffer and writes them back in one call.
        /// </summary>
        private static void DrawMask (PdfRenderingSurface destination, int x, int y, PdfRenderingSurface image, int sourceX, int sourceY, int stepX, int stepY, int count, byte[] maskColor, int maskColorOffset, bool isRectilinear) {
            int currentFormat;
            int components = destination.BuildControl;
            int loadFrame = maskColor[maskColorOffset + components - 1];
            byte[] containers = new byte[components];
            // Row buffer of count pixels. It is filled by GetNthPixels from the row's first
            // destination index, so pixels that are skipped are written back as they were read.
            byte[] propStoreParts = new byte[components * count];
            int propertyRespond = 0;
            int destinationIndex = ((y - destination.Y) * destination.Width) + (x - destination.X);
            int sourceColumn, sourceRow, categoryHandle;

            int flagsAdapter = count;
            int imageWidth = image.Width;
            int imageHeight = image.Height;

            destination.GetNthPixels(destinationIndex, count, propStoreParts, 0);

            while (flagsAdapter-- > 0) {
                sourceColumn = sourceX >> 16; sourceRow = sourceY >> 16;
                if (sourceColumn >= 0) {
                    if (sourceColumn < imageWidth) {
                        if (sourceRow >= 0) {
                            if (sourceRow < imageHeight) {
                                int extractedProp = image.GetNthPixel((sourceRow * imageWidth) + sourceColumn, containers, 0);
                                // Only the first component of the sampled image pixel is used as
                                // coverage, scaled through ColorMath.Widen and ColorMath.Scale by
                                // the mask color's last component.
                                categoryHandle = ColorMath.Scale(
                                    ColorMath.Widen(containers[0]), loadFrame);
                                for (currentFormat = 0; currentFormat < components - 1; currentFormat++) {
                                    propStoreParts[propertyRespond + currentFormat] = (byte)ColorMath.Lerp(maskColor[maskColorOffset + currentFormat], propStoreParts[propertyRespond + currentFormat], categoryHandle);
                                }
                                // The last component of the pixel is mixed with 255 by the same
                                // weight as the color components.
                                propStoreParts[propertyRespond + currentFormat] = (byte)ColorMath.Lerp(255, propStoreParts[propertyRespond + currentFormat], categoryHandle);
                            }
                        }
                    }
                }
                propertyRespond += components;
                sourceX += stepX;
                sourceY += stepY;
            }
            // The buffer length divided by components equals count, so exactly the pixels that
            // were read are stored back.
            destination.SetNthPixels(destinationIndex, propStoreParts.Length / components, propStoreParts, 0);
        }

        /// <summary>
        /// Each Row method has the same parameter list, so Draw can hold any of them in one
        /// ImageRowDrawer variable. Opacity 0xFF picks the opaque routine and 1–254 picks the
        /// opacity routine. Zero or a negative value draws nothing.
        /// </summary>
        private static void DrawSmoothColorRow (PdfRenderingSurface destination, int x, int y, PdfRenderingSurface image, int sourceX, int sourceY, int stepX, int stepY, int count, int opacity, byte[] maskColor, int maskColorOffset, bool isRectilinear) {
            if (opacity == 0xFF)
            {
                DrawSmoothColorOpaque(destination, x, y, image, sourceX, sourceY, stepX, stepY, count, isRectilinear);
            }
            else if (opacity > 0)
            {
                DrawSmoothColorWithOpacity(destination, x, y, image, sourceX, sourceY, stepX, stepY, count, opacity, isRectilinear);
            }
        }

        /// <summary>
        /// Same opacity dispatch as DrawSmoothColorRow, for two-component gray-plus-alpha images.
        /// </summary>
        private static void DrawSmoothGrayAlphaRow (PdfRenderingSurface destination, int x, int y, PdfRenderingSurface image, int sourceX, int sourceY, int stepX, int stepY, int count, int opacity, byte[] maskColor, int maskColorOffset, bool isRectilinear) {
            if (opacity == 0xFF)
            {
                DrawSmoothGrayAlphaOpaque(destination, x, y, image, sourceX, sourceY, stepX, stepY, count, isRectilinear);
            }
            else if (opacity > 0)
            {
                DrawSmoothGrayAlphaWithOpacity(destination, x, y, image, sourceX, sourceY, stepX, stepY, count, opacity, isRectilinear);
            }
        }

        /// <summary>
        /// Same opacity dispatch, using nearest-pixel sampling.
        /// </summary>
        private static void DrawColorRow (PdfRenderingSurface destination, int x, int y, PdfRenderingSurface image, int sourceX, int sourceY, int stepX, int stepY, int count, int opacity, byte[] maskColor, int maskColorOffset, bool isRectilinear) {
            if (opacity == 0xFF)
            {
                DrawColorOpaque(destination, x, y, image, sourceX, sourceY, stepX, stepY, count, isRectilinear);
            }
            else if (opacity > 0)
            {
                DrawColorWithOpacity(destination, x, y, image, sourceX, sourceY, stepX, stepY, count, opacity, isRectilinear);
            }
        }

        /// <summary>
        /// Same opacity dispatch for gray-plus-alpha images, using nearest-pixel sampling.
        /// </summary>
        private static void DrawGrayAlphaRow (PdfRenderingSurface destination, int x, int y, PdfRenderingSurface image, int sourceX, int sourceY, int stepX, int stepY, int count, int opacity, byte[] maskColor, int maskColorOffset, bool isRectilinear) {
            if (opacity == 0xFF)
            {
                DrawGrayAlphaOpaque(destination, x, y, image, sourceX, sourceY, stepX, stepY, count, isRectilinear);
            }
            else if (opacity > 0)
            {
                DrawGrayAlphaWithOpacity(destination, x, y, image, sourceX, sourceY, stepX, stepY, count, opacity, isRectilinear);
            }
        }

        /// <summary>
        /// Opacity is not passed on; how strongly the mask applies depends only on the coverage and
        /// the mask color's last component.
        /// </summary>
        private static void DrawSmoothMaskRow (PdfRenderingSurface destination, int x, int y, PdfRenderingSurface image, int sourceX, int sourceY, int stepX, int stepY, int count, int opacity, byte[] maskColor, int maskColorOffset, bool isRectilinear) {
            DrawSmoothMask(destination, x, y, image, sourceX, sourceY, stepX, stepY, count, maskColor, maskColorOffset, isRectilinear);
        }

        /// <summary>
        /// As with the smooth mask row, the opacity argument is ignored here.
        /// </summary>
        private static void DrawMaskRow (PdfRenderingSurface destination, int x, int y, PdfRenderingSurface image, int sourceX, int sourceY, int stepX, int stepY, int count, int opacity, byte[] maskColor, int maskColorOffset, bool isRectilinear) {
            DrawMask(destination, x, y, image, sourceX, sourceY, stepX, stepY, count, maskColor, maskColorOffset, isRectilinear);
        }

        #endregion


        #region Internal static methods

        /// <summary>
        /// Draws the image through matrix, which maps the image's unit square to device space, and
        /// limits the drawing to clipBounds. opacity is on a 0–255 scale. When maskColor is
        /// non-null, a color-type image is treated as coverage for that color, starting at
        /// maskColorOffset.
        /// </summary>
        internal static void Draw (GraphicImage image, PdfRenderingSurface destination, BoundingBox clipBounds, PdfMatrix matrix, byte[] maskColor, int maskColorOffset, int opacity) {
            // For an axis-aligned matrix, scale terms are rounded away from zero and the
            // translation is floored, so the image covers whole device pixels. Example: M11 99.3
            // becomes 100, −99.3 becomes −100, and TX 10.7 becomes 10.
            if (MatrixHelper.IsRectilinear(matrix)) {
                matrix.M11 = matrix.M11 < 0.0 ? Math.Floor(matrix.M11) : Math.Ceiling(matrix.M11);
                matrix.M12 = matrix.M12 < 0.0 ? Math.Floor(matrix.M12) : Math.Ceiling(matrix.M12);
                matrix.M21 = matrix.M21 < 0.0 ? Math.Floor(matrix.M21) : Math.Ceiling(matrix.M21);
                matrix.M22 = matrix.M22 < 0.0 ? Math.Floor(matrix.M22) : Math.Ceiling(matrix.M22);
                matrix.TX = Math.Floor(matrix.TX);
                matrix.TY = Math.Floor(matrix.TY);
            }

            // True only when there is no rotation or axis swap: both diagonal terms are non-zero
            // and both off-diagonal terms are zero.
            bool isRectilinear = ((matrix.M11 != 0.0 && matrix.M12 == 0.0 && matrix.M21 == 0.0 && matrix.M22 != 0.0));
            bool smooth = false;
            // Bilinear sampling is turned on for any matrix that is not rectilinear.
            if (!MatrixHelper.IsRectilinear(matrix)) { smooth = true; }
            // The length of each transformed unit edge is the image's size in device pixels along
            // that edge. Exceeding the pixel width or height means the image is enlarged. Example:
            // a 100-pixel-wide image with M11 250 is enlarged 2.5 times, so it is drawn smoothly.
            if (Math.Sqrt(matrix.M11 * matrix.M11 + matrix.M12 * matrix.M12) > image.Image.Width) { smooth = true; }
            if (Math.Sqrt(matrix.M21 * matrix.M21 + matrix.M22 * matrix.M22) > image.Image.Height) { smooth = true; }

            // Without the Interpolate flag, enlargement beyond twice the image size switches back
            // to nearest-pixel sampling, even for a rotated matrix. Enlargement between one and
            // two times stays smooth.
            if (!image.Interpolate) {
                if (Math.Sqrt(matrix.M11 * matrix.M11 + matrix.M12 * matrix.M12) > image.Image.Width * 2) { smooth = false; }
                if (Math.Sqrt(matrix.M21 * matrix.M21 + matrix.M22 * matrix.M22) > image.Image.Height * 2) { smooth = false; }
            }

            // The device-space box of the transformed unit square, clipped, gives the integer
            // rectangle of device pixels that are visited.
            double[] bounding = matrix.TransformRectangle(0.0, 0.0, 1.0, 1.0);
            BoundingBox drawBounds = new BoundingBox(bounding[0], bounding[1], bounding[2], bounding[3]);
            drawBounds = BoundingBox.Intersect(drawBounds, clipBounds);

            // Starting device pixel and the number of pixels per row and rows. A height of zero or
            // less makes the row loop below do nothing.
            int x = drawBounds.X1;
            int y = drawBounds.Y1;
            int width = drawBounds.X2 - drawBounds.X1;
            int height = drawBounds.Y2 - drawBounds.Y1;

            // Built as the image-pixel-to-device transform: a scale by 1/width and −1/height flips
            // rows, the y shift of one puts row 0 at the top of the unit square, and the image
            // matrix follows. Inverting it gives a mapping from device coordinates back to image
            // pixel coordinates.
            PdfMatrix deviceToImage = new PdfMatrix();
            deviceToImage.Scale(1.0 / image.Image.Width, -1.0 / image.Image.Height);
            deviceToImage.Multiply(new PdfMatrix(1.0, 0.0, 0.0, 1.0, 0.0, 1.0), true);
            deviceToImage.Multiply(matrix, true);
            deviceToImage.Invert();

            // Source movement per device pixel along a row (first row of the inverse) and per
            // device row (second row), in 16.16 fixed point. Example: a 100-pixel-wide image
            // stretched over 200 device pixels gives M11 0.5 and stepX 32768, which is half a
            // source pixel per device pixel.
            int stepX = (int)(deviceToImage.M11 * 65536.0);
            int stepY = (int)(deviceToImage.M12 * 65536.0);
            int rowStepX = (int)(deviceToImage.M21 * 65536.0);
            int rowStepY = (int)(deviceToImage.M22 * 65536.0);

            // Source position of the first device pixel. Adding half of the combined steps samples
            // at the pixel's center instead of its corner. Example: stepX 32768, rowStepX 0, x 0
            // and TX 0 give 16384, which is column 0 with a fraction of 0.25.
            int sourceX = (int)((stepX * x) + (rowStepX * y) + (deviceToImage.TX * 65536.0) + ((stepX + rowStepX) >> 1));
            int sourceY = (int)((stepY * x) + (rowStepY * y) + (deviceToImage.TY * 65536.0) + ((stepY + rowStepY) >> 1));

            // Picks the row routine. Gray-plus-alpha images are only handled when the destination
            // has 4 components, and on that path a mask color is not used.
            ImageRowDrawer drawRow = null;
            if (destination.BuildControl == 4) {
                if (image.Image.BuildControl == 2) {
                    if (smooth) {
                        drawRow = DrawSmoothGrayAlphaRow;
                    }
                    else {
                        drawRow = DrawGrayAlphaRow;
                    }
                }
                else {
                    // For a 4-component destination with an image that is not two-component, a
                    // non-null mask color selects the mask routines; otherwise the color routines
                    // are used.
                    if (smooth) {
                        if (maskColor == null) {
                            drawRow = DrawSmoothColorRow;
                        }
                        else {
                            drawRow = DrawSmoothMaskRow;
                        }
                    }
                    else {
                        if (maskColor == null) {
                            drawRow = DrawColorRow;
                        }
                        else {
                            drawRow = DrawMaskRow;
                        }
                    }
                }
            }
            else {
                // Destinations with any other component count have no gray-plus-alpha path. Only
                // the color and mask routines are chosen, by the same smooth and mask-color rules.
                if (smooth) {
                    if (maskColor == null) {
                        drawRow = DrawSmoothColorRow;
                    }
                    else {
                        drawRow = DrawSmoothMaskRow;
                    }
                }
                else {
                    if (maskColor == null) {
                        drawRow = DrawColorRow;
                    }
                    else {
                        drawRow = DrawMaskRow;
                    }
                }
            }

            PdfRenderingSurface imageSurface = image.Image;

            // Draws one device row per iteration, passing width as the row's pixel count.
            while (height-- > 0) {

                drawRow(destination, x, y, imageSurface, sourceX, sourceY, stepX, stepY, width, opacity, maskColor, maskColorOffset, isRectilinear);

                // Moving to the next device row moves the row's starting source position by the
                // row step. Within each row routine, the per-pixel step then moves along that row.
                y++;
                sourceX += rowStepX;
                sourceY += rowStepY;
            }
        }

        #endregion

    }

}
