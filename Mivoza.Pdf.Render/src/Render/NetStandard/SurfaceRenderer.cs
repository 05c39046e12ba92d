/*
 * Rasterises paths, images and tiled patterns onto a PdfRenderingSurface, keeping a stack of
 * graphics states that each hold a clip box, an optional clip bitmap, a blend mode and an optional
 * group name. Fill, stroke and image calls follow one pipeline: reset the shared path pool,
 * flatten the path with a matrix, build a rasterizer limited to the top state's clip box, pick a
 * blender by the state's blend mode, load the clip bitmap as a mask when there is one, and run a
 * scanline pass. Clip calls run the same pipeline into a gray mask surface and store the result in
 * the top state. ResolveMemory derives the current matrix from the base matrix, so SortTextFile
 * must come first, and SplitPage reads the pattern matrix set by FreePlugin.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.RenderingSurfaces;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// One instance draws onto one surface; SplitPage creates a second instance over a temporary
    /// surface to assemble pattern tiles before compositing them here.
    /// </summary>
    internal class SurfaceRenderer
    {
        /// <summary>
        /// Opaque caller value exposed through AllocateCommand; nothing in this class reads it.
        /// </summary>
        private object userState;
        /// <summary>
        /// Matrix applied to paths and images; rebuilt by ResolveMemory as the base matrix combined
        /// with a per-call matrix.
        /// </summary>
        private Mivoza.Pdf.Graphics.PdfMatrix currentMatrix;
        /// <summary>
        /// Base matrix set by SortTextFile; ResolveMemory starts from it on every call, so calls do
        /// not accumulate on one another.
        /// </summary>
        private Mivoza.Pdf.Graphics.PdfMatrix baseMatrix;
        /// <summary>
        /// Matrix set by FreePlugin and combined with each pattern's own matrix in SplitPage.
        /// </summary>
        private Mivoza.Pdf.Graphics.PdfMatrix patternMatrix;
        /// <summary>
        /// Graphics state stack; the constructor pushes one entry and ViewAssistant never pops it,
        /// so Peek always has a state to return.
        /// </summary>
        private System.Collections.Generic.Stack<GraphicsStateEntry> stateStack;
        /// <summary>
        /// Indexed by the integer value of the state's PdfBlendMode; indices 0 to 11 get distinct
        /// blenders and 12 to 15 fall back to NormalBlender.
        /// </summary>
        private Blender[] blendModes;
        /// <summary>
        /// Shared fill settings reused by every paint; each paint sets urlHandle afresh so a mask
        /// from an earlier call is not carried over.
        /// </summary>
        private Scanline fillSettings;
        /// <summary>
        /// Shared buffer that is loaded with the top state's clip bitmap right before a paint that
        /// needs it.
        /// </summary>
        private ConnectionTable maskBuffer;
        /// <summary>
        /// Shared pool that every rasterizer in this class is built over, which is why each path
        /// operation starts with ConnectRegistry on it.
        /// </summary>
        private LineSegmentPool pathBuffer;
        private Mivoza.Pdf.Rendering.RenderingSurfaces.PdfRenderingSurface surface;

        internal SurfaceRenderer(Mivoza.Pdf.Rendering.RenderingSurfaces.PdfRenderingSurface surface)
        {
            this.surface = surface;
            this.currentMatrix = new Mivoza.Pdf.Graphics.PdfMatrix();
            this.baseMatrix = new Mivoza.Pdf.Graphics.PdfMatrix();
            this.patternMatrix = new Mivoza.Pdf.Graphics.PdfMatrix();
            this.fillSettings = new Scanline();
            this.pathBuffer = new LineSegmentPool();
            this.maskBuffer = new ConnectionTable();
            this.stateStack = new System.Collections.Generic.Stack<GraphicsStateEntry>();
            // The first clip covers the whole surface: both boxes run from (0,0) to the surface
            // width and height, and no clip bitmap is set.
            ActivityDictionary clip = new ActivityDictionary();
            clip.propStoreMap = new Mivoza.Pdf.Rendering.Core.BoundingBox(0, 0, surface.Bounds.Width, surface.Bounds.Height);
            clip.variableToken = new Mivoza.Pdf.Rendering.Core.BoundingBox(0, 0, surface.Bounds.Width, surface.Bounds.Height);
            GraphicsStateEntry state = new GraphicsStateEntry();
            state.rootSession = clip;
            this.stateStack.Push(state);
            this.blendModes = new Blender[16];
            this.blendModes[0] = new NormalBlender();
            this.blendModes[1] = new MultiplyBlender();
            this.blendModes[2] = new ScreenBlender();
            this.blendModes[3] = new OverlayBlender();
            this.blendModes[4] = new DarkenBlender();
            this.blendModes[5] = new LightenBlender();
            this.blendModes[6] = new ColorDodgeBlender();
            this.blendModes[7] = new ColorBurnBlender();
            this.blendModes[8] = new HardLightBlender();
            this.blendModes[9] = new SoftLightBlender();
            this.blendModes[10] = new DifferenceBlender();
            this.blendModes[11] = new ExclusionBlender();
            this.blendModes[12] = new NormalBlender();
            this.blendModes[13] = new NormalBlender();
            this.blendModes[14] = new NormalBlender();
            this.blendModes[15] = new NormalBlender();
        }

        /// <summary>
        /// Plain pass-through for the caller's userState object.
        /// </summary>
        internal object AllocateCommand
        {
            get
            {
                return userState;
            }

            set
            {
                userState = value;
            }
        }

        internal Mivoza.Pdf.Graphics.PdfMatrix DetachDatabase
        {
            get
            {
                return baseMatrix;
            }
        }

        internal Mivoza.Pdf.Rendering.RenderingSurfaces.PdfRenderingSurface HideOptions
        {
            get
            {
                return surface;
            }
        }

        /// <summary>
        /// Returns the top state's clip bitmap surface, or null when the current clip is only a
        /// box.
        /// </summary>
        internal Mivoza.Pdf.Rendering.RenderingSurfaces.PdfGray8RenderingSurface RemoveConfig()
        {
            return this.stateStack.Peek().rootSession.rootSession;
        }

        /// <summary>
        /// Builds a new matrix from baseMatrix and multiplies the argument into it, so baseMatrix
        /// itself stays as it was.
        /// </summary>
        internal void ResolveMemory(Mivoza.Pdf.Graphics.PdfMatrix matrix)
        {
            this.currentMatrix = new Mivoza.Pdf.Graphics.PdfMatrix(baseMatrix);
            this.currentMatrix.Multiply(matrix);
        }

        /// <summary>
        /// Stores a new matrix built from the argument, so the field does not refer to the caller's
        /// instance.
        /// </summary>
        internal void SortTextFile(Mivoza.Pdf.Graphics.PdfMatrix matrix)
        {
            baseMatrix = new Mivoza.Pdf.Graphics.PdfMatrix(matrix);
        }

        internal void FreePlugin(Mivoza.Pdf.Graphics.PdfMatrix matrix)
        {
            patternMatrix = new Mivoza.Pdf.Graphics.PdfMatrix(matrix);
        }

        /// <summary>
        /// Reports the top state's clip box through the ref parameters as its left, top, width and
        /// height.
        /// </summary>
        internal void PublishDevice(ref int x, ref int y, ref int width, ref int height)
        {
            GraphicsStateEntry state = this.stateStack.Peek();
            x = state.rootSession.variableToken.X1;
            y = state.rootSession.variableToken.Y1;
            width = state.rootSession.variableToken.Width;
            height = state.rootSession.variableToken.Height;
        }

        /// <summary>
        /// Clears the whole surface to the four given components, without regard to the clip.
        /// </summary>
        internal void Uncheck(byte component1, byte component2, byte component3, byte component4)
        {
            this.surface.Clear(component1, component2, component3, component4);
        }

        /// <summary>
        /// Pushes a copy of the top state tagged with the group name, so later state changes can be
        /// undone by ViewAssistant with the same name.
        /// </summary>
        internal void ListDevice(string groupName)
        {
            GraphicsStateEntry state = new GraphicsStateEntry(this.stateStack.Peek());
            state.variableToken = groupName;
            this.stateStack.Push(state);
        }

        /// <summary>
        /// Changes the blend mode on the top state only; popping that state brings back the earlier
        /// mode.
        /// </summary>
        internal void AttachStub(Mivoza.Pdf.Graphics.PdfBlendMode blendMode)
        {
            this.stateStack.Peek().userDataLength = blendMode;
        }

        internal Mivoza.Pdf.Graphics.PdfBlendMode HideServer()
        {
            return this.stateStack.Peek().userDataLength;
        }

        /// <summary>
        /// The bottom entry is never popped. With a name, entries are popped until one whose group
        /// name matches has been popped or only the bottom is left. For example, with [base, A, B,
        /// C] and the name of A, C, B and A are popped; with a name found nowhere, all but base go.
        /// With null, one entry is popped.
        /// </summary>
        internal void ViewAssistant(string groupName)
        {
            if (this.stateStack.Count > 1)
            {
                if (groupName != null)
                {
                    GraphicsStateEntry state = this.stateStack.Pop();
                    while (state.variableToken != groupName && this.stateStack.Count > 1)
                    {
                        state = this.stateStack.Pop();
                    }
                }
                else
                {
                    this.stateStack.Pop();
                }
            }
        }

        /// <summary>
        /// Strokes a path. With transformPath the path is flattened through currentMatrix and the
        /// stroke is built with an identity matrix; otherwise the path stays untransformed and
        /// currentMatrix is passed to the stroke step instead.
        /// </summary>
        internal void BuildControl(Mivoza.Pdf.Rendering.Core.GraphicPath path, Mivoza.Pdf.Rendering.Core.StrokeContext stroke, bool transformPath, byte[] color)
        {
            // Resets the shared pool before a new path goes into it.
            this.pathBuffer.ConnectRegistry();
            ConfigLoader flattener = new ConfigLoader(1.0d);
            if (transformPath)
            {
                flattener.HideServer(path.Start, this.currentMatrix, false);
            }
            else
            {
                flattener.HideServer(path.Start, new Mivoza.Pdf.Graphics.PdfMatrix(), false);
            }

            GraphicsStateEntry state = this.stateStack.Peek();
            NetworkEditor rasterizer = new NetworkEditor(this.pathBuffer);
            // Limits the rasterizer to the corners of the top state's clip box.
            rasterizer.Uncheck(state.rootSession.variableToken.X1, state.rootSession.variableToken.Y1, state.rootSession.variableToken.X2, state.rootSession.variableToken.Y2);
            if (transformPath)
            {
                rasterizer.SearchForm(flattener, stroke, new Mivoza.Pdf.Graphics.PdfMatrix(), 1.0d, false, false);
            }
            else
            {
                rasterizer.SearchForm(flattener, stroke, this.currentMatrix, 1.0d, false, false);
            }

            // The flag on the normal blender is set from whether the colour's fourth byte is 255,
            // and it is set back to false once the pass ends so later paints start from false.
            NormalBlender normalBlend = this.blendModes[0] as NormalBlender;
            normalBlend.variableToken = (color[3] == 255);
            SurfacePainter painter = this.surface.CreatePainter(color);
            painter.blender = this.blendModes[(int)state.userDataLength];
            // When the state has a clip bitmap, its bytes are loaded into maskBuffer over the clip
            // box and handed to the fill settings; otherwise the mask is cleared so nothing from
            // an earlier paint applies.
            if (state.rootSession.rootSession != null)
            {
                this.maskBuffer.SaveToolbar(state.rootSession.rootSession.Bitmap, state.rootSession.variableToken.X1, state.rootSession.variableToken.Y1, state.rootSession.variableToken.Width, state.rootSession.variableToken.Height);
                this.fillSettings.urlHandle = this.maskBuffer;
            }
            else
            {
                this.fillSettings.urlHandle = null;
            }

            SelectionScope scanner = new SelectionScope();
            scanner.DisconnectSelection(rasterizer, this.fillSettings, painter, false);
            normalBlend.variableToken = false;
        }

        /// <summary>
        /// Fills a path flattened through currentMatrix using the given fill mode; renderFlag is
        /// copied into fillSettings.captionHandle for this pass only.
        /// </summary>
        internal void RebuildTreeNode(Mivoza.Pdf.Rendering.Core.GraphicPath path, Mivoza.Pdf.Graphics.PdfFillMode fillMode, bool renderFlag, byte[] color)
        {
            this.pathBuffer.ConnectRegistry();
            ConfigLoader flattener = new ConfigLoader(1.0d);
            flattener.HideServer(path.Start, this.currentMatrix, true);
            GraphicsStateEntry state = this.stateStack.Peek();
            NetworkEditor rasterizer = new NetworkEditor(this.pathBuffer);
            rasterizer.Uncheck(state.rootSession.variableToken.X1, state.rootSession.variableToken.Y1, state.rootSession.variableToken.X2, state.rootSession.variableToken.Y2);
            rasterizer.FormatBookmark(flattener, 0);
            rasterizer.FreePlugin(fillMode);
            NormalBlender normalBlend = this.blendModes[0] as NormalBlender;
            normalBlend.variableToken = (color[3] == 255);
            SurfacePainter painter = this.surface.CreatePainter(color);
            this.fillSettings.captionHandle = renderFlag;
            painter.blender = this.blendModes[(int)state.userDataLength];
            if (state.rootSession.rootSession != null)
            {
                this.maskBuffer.SaveToolbar(state.rootSession.rootSession.Bitmap, state.rootSession.variableToken.X1, state.rootSession.variableToken.Y1, state.rootSession.variableToken.Width, state.rootSession.variableToken.Height);
                this.fillSettings.urlHandle = this.maskBuffer;
            }
            else
            {
                this.fillSettings.urlHandle = null;
            }

            SelectionScope scanner = new SelectionScope();
            scanner.DisconnectSelection(rasterizer, this.fillSettings, painter, false);
            // Both shared flags go back to false so the next paint does not inherit them.
            this.fillSettings.captionHandle = false;
            normalBlend.variableToken = false;
        }

        /// <summary>
        /// Intersects the clip with a path, stroked when stroke is not null and filled with
        /// fillMode otherwise. The coverage is rasterized into a new gray mask and stored in the
        /// top state together with its box and the combine flag.
        /// </summary>
        internal void SearchView(Mivoza.Pdf.Rendering.Core.GraphicPath path, Mivoza.Pdf.Rendering.Core.StrokeContext stroke, Mivoza.Pdf.Graphics.PdfFillMode fillMode, bool combine)
        {
            this.pathBuffer.ConnectRegistry();
            ConfigLoader flattener = new ConfigLoader(1.0d);
            if (stroke != null)
            {
                flattener.HideServer(path.Start, new Mivoza.Pdf.Graphics.PdfMatrix(), false);
            }
            else
            {
                flattener.HideServer(path.Start, this.currentMatrix, true);
            }

            GraphicsStateEntry state = this.stateStack.Peek();
            NetworkEditor rasterizer = new NetworkEditor(this.pathBuffer);
            // When the top clip's captionHandle is set and combine is requested, rasterizing is
            // not limited by the current clip box; the ±999999 corners act as an unbounded region.
            if (state.rootSession.captionHandle && combine)
            {
                rasterizer.Uncheck(-999999.0d, -999999.0d, 999999.0d, 999999.0d);
            }
            else
            {
                rasterizer.Uncheck(state.rootSession.variableToken.X1, state.rootSession.variableToken.Y1, state.rootSession.variableToken.X2, state.rootSession.variableToken.Y2);
            }

            Mivoza.Pdf.Rendering.RenderingSurfaces.PdfGray8RenderingSurface clipMask;
            Mivoza.Pdf.Rendering.Core.BoundingBox clipBounds;
            if (stroke != null)
            {
                // The size of the horizontal scale of the matrix sets the line width scale. When it
                // is near zero, as under a 90-degree rotation, the size of the shear term is used.
                double lineScale = System.Math.Abs(this.currentMatrix.M11);
                if (lineScale < 0.0001d)
                {
                    lineScale = System.Math.Abs(this.currentMatrix.M12);
                }

                rasterizer.SearchForm(flattener, stroke, this.currentMatrix, lineScale, false, false);
            }
            else
            {
                rasterizer.FormatBookmark(flattener, 0);
                rasterizer.FreePlugin(fillMode);
            }

            clipMask = null;
            // The mask box comes from the rasterizer's generatorLength fields when its
            // RemoveConfig is true, with 1 added to the last two so they become exclusive edges;
            // for example 10, 20, 49, 59 give a box from (10,20) to (50,60). Otherwise an empty
            // default box is used.
            clipBounds = rasterizer.generatorLength.RemoveConfig ? new Mivoza.Pdf.Rendering.Core.BoundingBox(rasterizer.generatorLength.generatorAvailable, rasterizer.generatorLength.captionHandle, rasterizer.generatorLength.urlHandle + 1, rasterizer.generatorLength.propStoreInstance + 1) : new BoundingBox();
            // Outside the unbounded case, the box's right and bottom edges are clamped to the
            // current clip box.
            if (!(state.rootSession.captionHandle && combine))
            {
                if (clipBounds.X2 > state.rootSession.variableToken.X2)
                {
                    clipBounds.X2 = state.rootSession.variableToken.X2;
                }

                if (clipBounds.Y2 > state.rootSession.variableToken.Y2)
                {
                    clipBounds.Y2 = state.rootSession.variableToken.Y2;
                }
            }

            // An empty box leaves clipMask null, so the state receives a null mask with that box.
            if (clipBounds.X2 > clipBounds.X1 && clipBounds.Y2 > clipBounds.Y1)
            {
                clipMask = new Mivoza.Pdf.Rendering.RenderingSurfaces.PdfGray8RenderingSurface(clipBounds.Width, clipBounds.Height);
                clipMask.Bounds = clipBounds;
                PathTable maskPainter = new PathTable(clipMask);
                // The existing clip bitmap limits the new mask only when not combining in the
                // unbounded mode.
                if (state.rootSession.rootSession != null && (!state.rootSession.captionHandle || !combine))
                {
                    this.maskBuffer.SaveToolbar(state.rootSession.rootSession.Bitmap, state.rootSession.variableToken.X1, state.rootSession.variableToken.Y1, state.rootSession.variableToken.Width, state.rootSession.variableToken.Height);
                    this.fillSettings.urlHandle = this.maskBuffer;
                }
                else
                {
                    this.fillSettings.urlHandle = null;
                }

                SelectionScope scanner = new SelectionScope();
                scanner.DisconnectSelection(rasterizer, this.fillSettings, maskPainter, false);
            }

            // Stores the new mask and box in the top state; the combine flag is passed through.
            state.rootSession.SaveToolbar(clipMask, clipBounds, combine);
        }

        /// <summary>
        /// Sets the clip to a rectangle given as origin and size, intersected with the current clip
        /// box. When the state has a userDataLength object, the mask is taken from its SearchView
        /// for that box; the result is stored with combine false.
        /// </summary>
        internal void ClearGroup(int x, int y, int width, int height)
        {
            GraphicsStateEntry state = this.stateStack.Peek();
            Mivoza.Pdf.Rendering.Core.BoundingBox bounds = new Mivoza.Pdf.Rendering.Core.BoundingBox(x, y, x + width, y + height);
            bounds = Mivoza.Pdf.Rendering.Core.BoundingBox.Intersect(bounds, state.rootSession.variableToken);
            Mivoza.Pdf.Rendering.RenderingSurfaces.PdfGray8RenderingSurface mask = null;
            if (state.rootSession.userDataLength != null)
            {
                mask = state.rootSession.userDataLength.SearchView(bounds);
            }

            state.rootSession.SaveToolbar(mask, bounds, false);
        }

        /// <summary>
        /// Passes the mask to the top clip's JoinProcess.
        /// </summary>
        internal void SearchSymbol(Mivoza.Pdf.Rendering.RenderingSurfaces.PdfGray8RenderingSurface mask)
        {
            this.stateStack.Peek().rootSession.JoinProcess(mask);
        }

        /// <summary>
        /// Paints an image sampler over the unit square mapped by currentMatrix. The interpolator
        /// gets the inverse of currentMatrix combined with a scale of 1/width and 1/height, so
        /// device positions are mapped back into the image's pixel space.
        /// </summary>
        internal void FormatBookmark(ImageSampler imageSource, bool renderFlag)
        {
            Mivoza.Pdf.Graphics.PdfMatrix imageMatrix = new Mivoza.Pdf.Graphics.PdfMatrix(this.currentMatrix);
            imageMatrix.Multiply(Mivoza.Pdf.Graphics.PdfMatrix.ScaledMatrix(1.0d / imageSource.EnableFunction.Width, 1.0d / imageSource.EnableFunction.Height));
            imageMatrix.Invert();
            imageSource.DisconnectNetwork = new SpanInterpolator(imageMatrix);
            this.pathBuffer.ConnectRegistry();
            // The unit square is flattened through currentMatrix and gives the device-space
            // outline the image covers.
            Mivoza.Pdf.Rendering.Core.GraphicPath unitSquare = new Mivoza.Pdf.Rendering.Core.GraphicPath();
            unitSquare.MoveTo(0.0d, 0.0d);
            unitSquare.LineTo(1.0d, 0.0d);
            unitSquare.LineTo(1.0d, 1.0d);
            unitSquare.LineTo(0.0d, 1.0d);
            unitSquare.ClosePath();
            ConfigLoader flattener = new ConfigLoader(1.0d);
            flattener.HideServer(unitSquare.Start, this.currentMatrix, false);
            GraphicsStateEntry state = this.stateStack.Peek();
            NetworkEditor rasterizer = new NetworkEditor(this.pathBuffer);
            rasterizer.Uncheck(state.rootSession.variableToken.X1, state.rootSession.variableToken.Y1, state.rootSession.variableToken.X2, state.rootSession.variableToken.Y2);
            rasterizer.FormatBookmark(flattener, 0);
            // A null colour is passed because the colour comes from the sampler, not from a fill
            // colour.
            SurfacePainter painter = this.surface.CreatePainter(null);
            painter.blender = this.blendModes[(int)state.userDataLength];
            if (state.rootSession.rootSession != null)
            {
                this.maskBuffer.SaveToolbar(state.rootSession.rootSession.Bitmap, state.rootSession.variableToken.X1, state.rootSession.variableToken.Y1, state.rootSession.variableToken.Width, state.rootSession.variableToken.Height);
                this.fillSettings.urlHandle = this.maskBuffer;
            }
            else
            {
                this.fillSettings.urlHandle = null;
            }

            SelectionScope scanner = new SelectionScope();
            // renderFlag applies only during this pass and is then cleared on the shared settings.
            this.fillSettings.captionHandle = renderFlag;
            scanner.BatchBuildMenu(rasterizer, this.fillSettings, painter, imageSource);
            this.fillSettings.captionHandle = false;
        }

        /// <summary>
        /// Measures the on-device size of the unit square: width is the length of the transformed x
        /// edge, height the length of the edge from (1,0) to (1,1), each rounded by adding 0.5
        /// before truncating. For example, a matrix scaling by 200 and 100 gives 200 and 100.
        /// </summary>
        private void FormatEditor(out int width, out int height)
        {
            Mivoza.Pdf.Graphics.PdfPoint origin = this.currentMatrix.TransformPoint(0.0d, 0.0d);
            Mivoza.Pdf.Graphics.PdfPoint right = this.currentMatrix.TransformPoint(1.0d, 0.0d);
            Mivoza.Pdf.Graphics.PdfPoint corner = this.currentMatrix.TransformPoint(1.0d, 1.0d);
            width = (int)(System.Math.Sqrt((((right.X - origin.X) * (right.X - origin.X)) + ((right.Y - origin.Y) * (right.Y - origin.Y)))) + 0.5d);
            height = (int)(System.Math.Sqrt((((corner.X - right.X) * (corner.X - right.X)) + ((corner.Y - right.Y) * (corner.Y - right.Y)))) + 0.5d);
        }

        /// <summary>
        /// Picks bilinear sampling when the image is drawn no larger than its own pixel size in
        /// both directions, or when the image asks for interpolation; otherwise nearest sampling.
        /// For example, a 100×100 image drawn at 50×50 is bilinear, at 300×300 nearest. Opacity
        /// becomes a byte rounded to nearest: 0.5 gives 128.
        /// </summary>
        internal void OpenDialog(Mivoza.Pdf.Content.PdfVisualImage image, double opacity, bool renderFlag)
        {
            int pixelWidth;
            int pixelHeight;
            this.FormatEditor(out pixelWidth, out pixelHeight);
            ImageSampler imageSource;
            if ((pixelWidth <= image.Width && pixelHeight <= image.Height) || image.Interpolate)
            {
                imageSource = new BilinearRgbSampler(image, null, (byte)((opacity * 255.0d) + 0.5d));
            }
            else
            {
                imageSource = new NearestRgbSampler(image, null, (byte)((opacity * 255.0d) + 0.5d));
            }

            this.FormatBookmark(imageSource, renderFlag);
        }

        /// <summary>
        /// Uses BilinearRgbaSampler whatever the on-device size, with opacity rounded to a byte as
        /// in OpenDialog.
        /// </summary>
        internal void DisconnectNetwork(Mivoza.Pdf.Content.PdfVisualImage image, double opacity, bool renderFlag)
        {
            int pixelWidth;
            int pixelHeight;
            this.FormatEditor(out pixelWidth, out pixelHeight);
            ImageSampler imageSource = new BilinearRgbaSampler(image, null, (byte)((opacity * 255.0d) + 0.5d), null);
            this.FormatBookmark(imageSource, renderFlag);
        }

        /// <summary>
        /// Same size test as OpenDialog; the bilinear branch builds its sampler with an ImageTable
        /// filter set up by ResolveMemory, and the other branch uses NearestIndexedByteSampler.
        /// </summary>
        internal void EnableFunction(Mivoza.Pdf.Content.PdfVisualImage image, double opacity, bool renderFlag)
        {
            int pixelWidth;
            int pixelHeight;
            this.FormatEditor(out pixelWidth, out pixelHeight);
            ImageSampler imageSource;
            if ((pixelWidth <= image.Width && pixelHeight <= image.Height) || image.Interpolate)
            {
                ImageTable filter = new ImageTable();
                filter.ResolveMemory(new ServerToken(), true);
                imageSource = new ServerResolver(image, null, filter, (byte)((opacity * 255.0d) + 0.5d));
            }
            else
            {
                imageSource = new NearestIndexedByteSampler(image, null, (byte)((opacity * 255.0d) + 0.5d));
            }

            this.FormatBookmark(imageSource, renderFlag);
        }

        /// <summary>
        /// Same size test as OpenDialog; the given colour bytes are passed to whichever sampler is
        /// chosen.
        /// </summary>
        internal void ClearBookmark(Mivoza.Pdf.Content.PdfVisualImage image, byte[] color, double opacity, bool renderFlag)
        {
            int pixelWidth;
            int pixelHeight;
            this.FormatEditor(out pixelWidth, out pixelHeight);
            ImageSampler imageSource;
            if ((pixelWidth <= image.Width && pixelHeight <= image.Height) || image.Interpolate)
            {
                ImageTable filter = new ImageTable();
                filter.ResolveMemory(new ServerToken(), true);
                imageSource = new EditorSet(image, null, filter, color, (byte)((opacity * 255.0d) + 0.5d));
            }
            else
            {
                imageSource = new NearestPackedIndexSampler(image, null, color, (byte)((opacity * 255.0d) + 0.5d));
            }

            this.FormatBookmark(imageSource, renderFlag);
        }

        /// <summary>
        /// Copies the whole source surface, starting at its own bounds origin, to the destination
        /// point with no mask.
        /// </summary>
        internal void DetachWindow(Mivoza.Pdf.Rendering.RenderingSurfaces.PdfRenderingSurface source, int destX, int destY)
        {
            this.DetachWindow(source, source.Bounds.X1, source.Bounds.Y1, source.width, source.height, destX, destY, null, 0);
        }

        /// <summary>
        /// Copies a rectangle of the source to the destination using the top state's blender; mask
        /// and maskOffset are passed straight to PaintSurface.
        /// </summary>
        internal void DetachWindow(Mivoza.Pdf.Rendering.RenderingSurfaces.PdfRenderingSurface source, int sourceX, int sourceY, int width, int height, int destX, int destY, byte[] mask, int maskOffset)
        {
            SurfacePainter painter = this.surface.CreatePainter(null);
            GraphicsStateEntry state = this.stateStack.Peek();
            painter.blender = this.blendModes[(int)state.userDataLength];
            painter.PaintSurface(source, sourceX, sourceY, width, height, destX, destY, mask, maskOffset);
        }

        /// <summary>
        /// Fills the current clip box with a tiled pattern. Tiles are copied into a temporary
        /// surface the size of the clip box, which is then composited at the clip origin, with the
        /// clip bitmap and opacity as a mask.
        /// </summary>
        internal void SplitPage(Mivoza.Pdf.Rendering.Core.GraphicPattern pattern, double opacity)
        {
            GraphicsStateEntry state = this.stateStack.Peek();
            // A clip box with zero width or height has nothing to fill.
            if (state.rootSession.variableToken.Width == 0 || state.rootSession.variableToken.Height == 0)
            {
                return;
            }

            Mivoza.Pdf.Rendering.Core.BoundingBox bounds = state.rootSession.variableToken;
            Mivoza.Pdf.Rendering.RenderingSurfaces.PdfRenderingSurface tile = pattern.Tile;
            Mivoza.Pdf.Graphics.PdfMatrix matrix = new Mivoza.Pdf.Graphics.PdfMatrix(this.patternMatrix);
            matrix.Multiply(pattern.Matrix);
            bool aligned;
            // Tiles are treated as pixel-aligned when the pattern box starts at (0,0), equals one
            // step, and the combined matrix is scaled, or is not scaled but rotated by 90 degrees.
            if (pattern.Bbox[0] == 0.0d && pattern.Bbox[1] == 0.0d && pattern.Bbox[2] == pattern.XStep && pattern.Bbox[3] == pattern.YStep && (!matrix.IsScaled() && matrix.Is90Rotated() || matrix.IsScaled()))
            {
                aligned = true;
            }
            else
            {
                aligned = false;
            }

            double[] tileRect = matrix.TransformRectangle(pattern.Bbox[0], pattern.Bbox[1], pattern.Bbox[2], pattern.Bbox[3]);
            double tileWidth = tileRect[2] - tileRect[0];
            double tileHeight = tileRect[3] - tileRect[1];
            // Whole-pixel step between tiles, at least 1 so the aligned index arithmetic never
            // divides by zero.
            int stepX = (int)tileWidth;
            int stepY = (int)tileHeight;
            if (stepX == 0)
            {
                stepX = 1;
            }

            if (stepY == 0)
            {
                stepY = 1;
            }

            Mivoza.Pdf.Graphics.PdfMatrix inverse = new Mivoza.Pdf.Graphics.PdfMatrix(matrix);
            inverse.Invert();
            // The clip box is mapped back into pattern space to find which tile indices can reach
            // it.
            double[] area = inverse.TransformRectangle((double)bounds.X1, (double)bounds.Y1, (double)bounds.X2, (double)bounds.Y2);
            // Any tile whose box overlaps the area is counted; for example, area x from 0 to 100
            // with a box from 0 to 10 and XStep 10 gives columns from floor(-10/10) = -1 to
            // ceil(100/10) = 10.
            int firstColumn = (int)System.Math.Floor((area[0] - pattern.Bbox[2]) / pattern.XStep);
            int lastColumn = (int)System.Math.Ceiling((area[2] - pattern.Bbox[0]) / pattern.XStep);
            int firstRow = (int)System.Math.Floor((area[1] - pattern.Bbox[3]) / pattern.YStep);
            int lastRow = (int)System.Math.Ceiling((area[3] - pattern.Bbox[1]) / pattern.YStep);
            if (aligned)
            {
                int originX = (int)(matrix.TX + 0.5d);
                int originY = (int)(matrix.TY + 0.5d);
                int startColumn;
                int endColumn;
                int startRow;
                int endRow;
                // C# integer division truncates toward zero, so one is subtracted when the edge
                // lies left of the origin; for example, X1 = 0, origin 5, step 10 gives 0 then -1.
                // The range is only ever widened, never narrowed.
                startColumn = (bounds.X1 - originX) / stepX;
                if (bounds.X1 < originX)
                {
                    startColumn--;
                }

                if (startColumn < firstColumn)
                {
                    firstColumn = startColumn;
                }

                endColumn = (bounds.X2 - originX) / stepX;
                if (bounds.X2 <= originX)
                {
                    endColumn--;
                }

                if (endColumn > lastColumn)
                {
                    lastColumn = endColumn;
                }

                startRow = (bounds.Y1 - originY) / stepY;
                if (bounds.Y1 < originY)
                {
                    startRow--;
                }

                if (startRow < firstRow)
                {
                    firstRow = startRow;
                }

                endRow = (bounds.Y2 - originY) / stepY;
                if (bounds.Y2 <= originY)
                {
                    endRow--;
                }

                if (endRow > lastRow)
                {
                    lastRow = endRow;
                }
            }

            // Offset from the matrix translation to the transformed box corner, added to each tile
            // position in the unaligned branch.
            double offsetX = tileRect[0] - matrix.TX;
            double offsetY = tileRect[1] - matrix.TY;
            Mivoza.Pdf.Rendering.RenderingSurfaces.PdfRenderingSurface patternSurface = this.surface.CreateCompatibleSurface(0, 0, bounds.Width, bounds.Height);
            SurfaceRenderer patternRenderer = new SurfaceRenderer(patternSurface);
            // A nonzero ArgbFill is passed to the tile's DetachDatabase before any copy is made.
            if (pattern.ArgbFill != 0)
            {
                tile.DetachDatabase(pattern.ArgbFill);
            }

            // If the first column would start right of the clip's left edge, one more column is
            // added so the left strip is covered; rows get the same check.
            int tileX = (int)(matrix.TX + (firstColumn * tileWidth) - bounds.X1 + 0.5d);
            if (tileX > 0)
            {
                firstColumn--;
            }

            int tileY = (int)(matrix.TY + (firstRow * tileHeight) - bounds.Y1 + 0.5d);
            if (tileY > 0)
            {
                firstRow--;
            }

            // The clip bitmap is taken as it is; it is only copied below when opacity has to be
            // applied.
            byte[] mask = null;
            if (state.rootSession.rootSession != null)
            {
                mask = state.rootSession.rootSession.Bitmap;
            }

            if (aligned)
            {
                for (int column = firstColumn; column <= lastColumn; column++)
                {
                    tileX = (int)(matrix.TX + (column * tileWidth) - bounds.X1 + 0.5d);
                    if (tileX + pattern.Tile.Bounds.Width >= 0 && tileX < bounds.Width)
                    {
                        int sourceX;
                        int sourceY;
                        int targetX;
                        int targetY;
                        int copyWidth;
                        int copyHeight;
                        // A tile starting left of the surface is cropped: for example, tileX = -3
                        // with a tile 10 wide gives sourceX 3, targetX 0 and copyWidth 7. The
                        // width is then cut at the right edge.
                        if (tileX < 0)
                        {
                            sourceX = -tileX;
                            targetX = 0;
                            copyWidth = pattern.Tile.Bounds.Width + tileX;
                        }
                        else
                        {
                            sourceX = 0;
                            targetX = tileX;
                            copyWidth = pattern.Tile.Bounds.Width;
                        }

                        if (targetX + copyWidth > bounds.Width)
                        {
                            copyWidth = bounds.Width - targetX;
                        }

                        for (int row = firstRow; row <= lastRow; row++)
                        {
                            // Rows use the same cropping as columns, against the top and bottom
                            // edges.
                            tileY = (int)(matrix.TY + (row * tileHeight) - bounds.Y1 + 0.5d);
                            if (tileY + pattern.Tile.Bounds.Height >= 0 && tileY < bounds.Height)
                            {
                                if (tileY < 0)
                                {
                                    sourceY = -tileY;
                                    targetY = 0;
                                    copyHeight = pattern.Tile.Bounds.Height - sourceY;
                                }
                                else
                                {
                                    sourceY = 0;
                                    targetY = tileY;
                                    copyHeight = pattern.Tile.Bounds.Height;
                                }

                                if (targetY + copyHeight > bounds.Height)
                                {
                                    copyHeight = bounds.Height - targetY;
                                }

                                patternRenderer.DetachWindow(tile, sourceX, sourceY, copyWidth, copyHeight, targetX, targetY, null, 0);
                            }
                        }
                    }
                }
            }
            else
            {
                double pointX;
                double pointY;
                for (int column = firstColumn; column <= lastColumn; column++)
                {
                    for (int row = firstRow; row <= lastRow; row++)
                    {
                        // Unaligned positions come from transforming each tile's pattern-space
                        // origin, adding the box offset and rounding, then moving into the
                        // temporary surface's coordinates.
                        pointX = (column * pattern.XStep);
                        pointY = (row * pattern.YStep);
                        matrix.TransformPoint(ref pointX, ref pointY);
                        tileX = (int)(pointX + offsetX + 0.5d) - bounds.X1;
                        if (tileX + pattern.Tile.width >= 0 && tileX < bounds.Width)
                        {
                            tileY = (int)(pointY + offsetY + 0.5d) - bounds.Y1;
                            if (tileY + pattern.Tile.height >= 0 && tileY < bounds.Height)
                            {
                                int sourceX;
                                int sourceY;
                                int targetX;
                                int targetY;
                                int copyWidth;
                                int copyHeight;
                                if (tileX < 0)
                                {
                                    sourceX = -tileX;
                                    targetX = 0;
                                    copyWidth = pattern.Tile.width + tileX;
                                }
                                else
                                {
                                    sourceX = 0;
                                    targetX = tileX;
                                    copyWidth = pattern.Tile.width;
                                }

                                if (targetX + copyWidth > bounds.Width)
                                {
                                    copyWidth = bounds.Width - targetX;
                                }

                                if (tileY < 0)
                                {
                                    sourceY = -tileY;
                                    targetY = 0;
                                    copyHeight = pattern.Tile.height - sourceY;
                                }
                                else
                                {
                                    sourceY = 0;
                                    targetY = tileY;
                                    copyHeight = pattern.Tile.height;
                                }

                                if (targetY + copyHeight > bounds.Height)
                                {
                                    copyHeight = bounds.Height - targetY;
                                }

                                patternRenderer.DetachWindow(tile, sourceX, sourceY, copyWidth, copyHeight, targetX, targetY, null, 0);
                            }
                        }
                    }
                }
            }

            // Opacity becomes a byte rounded to nearest, so 1.0 gives 255 and no mask is needed
            // when there is also no clip bitmap.
            byte alpha = (byte)((255.0d * opacity) + 0.5d);
            // Without a clip bitmap the opacity alone becomes a uniform mask.
            if (mask == null && alpha != 255)
            {
                mask = new byte[bounds.Width * bounds.Height];
                for (int index = 0; index < mask.Length; index++)
                {
                    mask[index] = alpha;
                }
            }
            else if (mask != null)
            {
                if (alpha != 255)
                {
                    mask = (byte[])mask.Clone();
                    for (int index = 0; index < mask.Length; index++)
                    {
                        // Scales each mask byte by alpha/256, with 255 added so that rounding goes
                        // upward. For example, a mask byte of 255 with alpha 128 gives (255 +
                        // 32640) >> 8 = 128, and a mask byte of 0 stays 0. A copy is scaled, so
                        // the clip bitmap of the current state is left as it is.
                        mask[index] = (byte)(((255 + (mask[index] * alpha))) >> 8);
                    }
                }
            }

            // The temporary surface is composited at the clip origin through the current blender,
            // with the mask starting at offset 0.
            this.DetachWindow(patternSurface, 0, 0, patternSurface.width, patternSurface.height, bounds.X1, bounds.Y1, mask, 0);
        }
    }
}
