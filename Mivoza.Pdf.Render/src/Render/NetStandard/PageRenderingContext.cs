/*
 * Turns one PDF page into a tree of render nodes. HideOptions builds the page-to-output matrix
 * (resultingMatrix) and then calls RenderContent. RenderContent joins the page content streams,
 * parses them with a RenderingContentParser and then draws the visible annotations. The parser's
 * events are routed to the handlers below. Most of them combine the current CTM with
 * resultingMatrix and pass the drawing call to renderStateService, a RenderListBuilder or, for
 * tiled output, a TileRenderListBuilder. Form XObjects, soft masks, annotation appearances, tiling
 * patterns and Type3 glyphs are drawn by nested parsers attached to the same handlers, mostly
 * through ExecuteXObjectOperator. RemoveConfig can cut rendering short by raising isDisposed and
 * stopping the parsers in internalContentParsers.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Holds the rendering state for one page. The matrix, the builder and the parser settings are
    /// fields, so HideOptions (or RenderContent) must set them before any parser event handler
    /// runs.
    /// </summary>
    internal class PageRenderingContext
    {
        /// <summary>
        /// Set to true by HideOptions when either tiling option is present. RenderContent then
        /// overwrites it so it is true only for "Quadrifoglio". When it is true,
        /// ExecuteXObjectOperator and ApplySoftMaskEvent skip their own box transforms.
        /// </summary>
        private bool tiledRendering;

        private PdfPage page;
        private int pageIndex;
        /// <summary>
        /// Shared with the caller. Exceptions swallowed in RenderContent are added here as
        /// GenericError entries, and the list is also handed to every parser that is created.
        /// </summary>
        private List<PdfRenderingError> renderingErrors;

        private PdfRenderingErrorHandling errorHandling;

        /// <summary>
        /// Maps page space to output space. Every handler that draws multiplies a copy of the
        /// graphics-state CTM by this matrix before calling the builder.
        /// </summary>
        private PdfMatrix resultingMatrix;
        /// <summary>
        /// Receives every drawing call. Its Head is the result returned by the rendering methods,
        /// and it is replaced each time RenderContent(tileRenderer, ...) runs.
        /// </summary>
        private RenderListBuilder renderStateService;

        /// <summary>
        /// Parsers that are parsing right now, so that RemoveConfig can stop them. Each one is
        /// added before ParseContent and removed after it returns normally.
        /// </summary>
        private List<RenderingContentParser> internalContentParsers;

        private PdfImageDecoderContext imageDecoderContext;
        private PdfFontSubstitution fontSubstitution;
        /// <summary>
        /// Taken from renderingSettings.CustomStore and passed to every RenderingContentParser, so
        /// the page parser and all nested parsers share the same map.
        /// </summary>
        private Dictionary<long, object> freeVectorGlyphsMap;

        /// <summary>
        /// Checked between content streams and between annotations. Once it is set, rendering stops
        /// and returns the partial node list.
        /// </summary>
        private bool isDisposed;

        internal PageRenderingContext(PdfPage page, int pageIndex, List<PdfRenderingError> renderingErrors)
        {
            this.page = page;
            this.internalContentParsers = new List<RenderingContentParser>();
            isDisposed = false;

            this.tiledRendering = false;
            this.pageIndex = pageIndex;
            this.renderingErrors = renderingErrors;
        }

        /// <summary>
        /// The visible box is the CropBox, or the MediaBox when there is no CropBox. It is rebuilt
        /// through a BoundingBox before the matrix is made. width and height are not used for the
        /// matrix. They are only passed on to RenderContent. Returns null if RemoveConfig has
        /// already run.
        /// </summary>
        internal PdfRenderNode HideOptions(PdfTileRenderer tileRenderer, double width, double height, PdfRendererSettings renderingSettings, Dictionary<string, string> renderOptions)
        {
            PdfStandardRectangle visibleBox = page.CropBox;
            if (visibleBox == null)
            {
                visibleBox = page.MediaBox;
            }

            BoundingBox rootBounds = new BoundingBox(visibleBox.LLX, visibleBox.LLY, visibleBox.URX, visibleBox.URY);
            visibleBox = new PdfStandardRectangle(rootBounds.X1, rootBounds.Y1, rootBounds.X2, rootBounds.Y2);

            // The matrix is a translation by (-LLX, -URY), then a (1, -1) flip and then the page
            // rotation. Example: a 612x792 box at the origin with rotation 0, translating first,
            // sends (0,792) to (0,0) and (0,0) to (0,792), so y grows downward.
            resultingMatrix = new PdfMatrix();

            // Fixed at 1, so the flip only inverts y and never rescales.
            double scaleX = 1;
            double scaleY = 1;

            resultingMatrix.Translate(-visibleBox.LLX, -visibleBox.URY);
            resultingMatrix.Multiply(PdfMatrix.ScaledMatrix(scaleX, -scaleY), true);
            resultingMatrix.Multiply(PdfMatrix.RotatedMatrix(page.Rotation), true);

            // For either tiling option, the surface bounds are moved to the origin with their size
            // kept. If a tile renderer is given, its own matrix replaces the one built above.
            if (renderOptions.ContainsKey("Quadrifoglio") || renderOptions.ContainsKey("Experimental"))
            {
                this.tiledRendering = true;
                
                if (renderingSettings.RenderingSurface != null)
                    renderingSettings.RenderingSurface.BaseSurface.Bounds = new BoundingBox(0, 0, renderingSettings.RenderingSurface.BaseSurface.Bounds.Width, renderingSettings.RenderingSurface.BaseSurface.Bounds.Height);

                if (tileRenderer != null)
                {
                    resultingMatrix = tileRenderer.GraphicRenderer.GetRenderingMatrix(visibleBox.LLX, visibleBox.LLY, visibleBox.URX, visibleBox.URY, page.Rotation);
                }
            }

            PdfRenderNode pdfRnderObject = null;
            if (!isDisposed)
            {
                pdfRnderObject = RenderContent(tileRenderer, width, height, renderingSettings, renderOptions);
            }
            return pdfRnderObject;
        }

        /// <summary>
        /// Can be called while rendering is running. Raising the flag makes RenderContent return at
        /// its next check, and Stop is sent to each parser still registered.
        /// </summary>
        internal void RemoveConfig()
        {
            isDisposed = true;

            for (int i = 0; i < internalContentParsers.Count; i++)
            {
                internalContentParsers[i].Stop();
            }
        }

        /// <summary>
        /// With a tile renderer, "UseBuffer" is written into the caller's own options dictionary,
        /// so it stays there after this call, and a TileRenderListBuilder is used. Otherwise a
        /// plain RenderListBuilder is used.
        /// </summary>
        private PdfRenderNode RenderContent(PdfTileRenderer tileRenderer, double width, double height, PdfRendererSettings renderingSettings, Dictionary<string, string> renderOptions)
        {
            if (tileRenderer != null)
            {
                renderOptions["UseBuffer"] = "true";
                renderStateService = new TileRenderListBuilder(tileRenderer, renderingSettings);
            }
            else
                renderStateService = new RenderListBuilder();

            return RenderContent(renderStateService, width, height, renderingSettings, renderOptions);
        }

        /// <summary>
        /// Copies the settings into fields first, because nested parsers created later by the event
        /// handlers read them from there. It then parses the page content and draws the
        /// annotations, and returns the builder's Head in every non-throwing path.
        /// </summary>
        private PdfRenderNode RenderContent(RenderListBuilder contentServices, double width, double height, PdfRendererSettings renderingSettings, Dictionary<string, string> renderOptions)
        {
            fontSubstitution = renderingSettings.FontSubstitution;
            freeVectorGlyphsMap = renderingSettings.CustomStore;
            // Overwrites the value set in HideOptions: "Experimental" alone no longer counts as
            // tiled here.
            tiledRendering = renderOptions.ContainsKey("Quadrifoglio");

            errorHandling = renderingSettings.ErrorHandling;

            bool useBuffer = renderOptions.ContainsKey("UseBuffer");
            // One decoder context is built per call from the option keys. It is shared by the page
            // parser and all nested parsers.
            imageDecoderContext = new PdfImageDecoderContext();
            imageDecoderContext.UseBuffer = useBuffer;
            imageDecoderContext.DecodeForRendering = renderOptions.ContainsKey("FastJpegHandling");

            imageDecoderContext.DecodeForNextGenEngine = renderOptions.ContainsKey("Quadrifoglio");
            imageDecoderContext.DecodeForNextGenNativeEngine = renderOptions.ContainsKey("NativeQuadrifoglio");
            imageDecoderContext.DecodeToBgra = renderOptions.ContainsKey("DecodeToBgra");
            imageDecoderContext.AlignStrideTo4Bytes = renderOptions.ContainsKey("AlignStrideTo4Bytes");

            PdfStream contentStream = null;
            PdfCosArray contentsArray = page.CosDictionary[PdfNames.Contents] as PdfCosArray;

            // When Contents is an array, each stream in it is decoded and written into one
            // PdfBlockStream. Entries that are not streams are skipped.
            if (contentsArray != null)
            {
                contentStream = new PdfBlockStream();
                for (int iContent = 0; iContent < contentsArray.Length; iContent++)
                {
                    // Checking the flag before each stream lets RemoveConfig stop the work even
                    // while large content arrays are being joined.
                    if (isDisposed)
                    {
                        return contentServices.Head;
                    }

                    PdfCosStream currentStream = contentsArray[iContent] as PdfCosStream;
                    if (currentStream != null)
                    {
                        // The position of the raw stream is saved and put back around the decode,
                        // so later readers of this stream object start where they did before.
                        long initialPosition = currentStream.InternalStream.Position;
                        currentStream.DecodedStream.WriteTo(contentStream);
                        // Writes byte 32 after each stream so that tokens at the end of one stream
                        // and the start of the next are not joined into one token.
                        contentStream.WriteByte(32);
                        currentStream.InternalStream.Position = initialPosition;
                    }
                }
            }
            else
            {
                // When Contents is a single stream, its decoded stream is used as is. When
                // Contents is missing or of another type, contentStream stays null and only
                // annotations are drawn.
                PdfCosStream pageCosStream = page.CosDictionary[PdfNames.Contents] as PdfCosStream;
                if (pageCosStream != null)
                {
                    contentStream = pageCosStream.DecodedStream;
                }
            }

            if (isDisposed)
            {
                return contentServices.Head;
            }

            try
            {
                if (contentStream != null)
                {
                    // Rewinds to 0 because the joined or decoded stream may still be positioned at
                    // its end.
                    contentStream.Position = 0;
                    RenderingContentParser contentParser = new RenderingContentParser(freeVectorGlyphsMap, pageIndex, renderingErrors);
                    contentParser.currentReason = fontSubstitution;
                    contentParser.RebuildView = imageDecoderContext;
                    contentParser.Context = page;
                    contentParser.EnableNode = errorHandling;
                    // The parser is registered before parsing starts, so RemoveConfig can stop it
                    // in the middle of the page.
                    internalContentParsers.Add(contentParser);

                    // Attach and detach surround ParseContent, so the handlers receive events only
                    // while this stream is parsed.
                    AttachParserEvents(contentParser);

                    contentParser.ParseContent(contentStream, true, true);

                    DetachParserEvents(contentParser);

                    bool removed = internalContentParsers.Remove(contentParser);
                }

                // The three content-type flags are saved and forced to true while annotations are
                // drawn, so appearance streams show text, images and graphics in full. They are
                // written back after the loop.
                bool renderText = renderingSettings.RenderText;
                bool renderImages = renderingSettings.RenderImages;
                bool renderGraphics = renderingSettings.RenderGraphics;

                renderingSettings.RenderText = true;
                renderingSettings.RenderImages = true;
                renderingSettings.RenderGraphics = true;

                for (int i = 0; i < page.Annotations.Count; i++)
                {
                    if (isDisposed)
                    {
                        return contentServices.Head;
                    }

                    // A widget is skipped when its visibility is Hidden or when form fields are
                    // turned off. Any other annotation is skipped when annotations are turned off
                    // or it is flagged Hidden or Invisible.
                    if (page.Annotations[i].Type == PdfAnnotationType.Widget)
                    {
                        if (PdfFieldWidgetVisibility.Hidden == (page.Annotations[i] as PdfFieldWidget).Visibility || !renderingSettings.RenderFormFields)
                            continue;
                    }
                    else
                    {
                        if (!renderingSettings.RenderAnnotations || page.Annotations[i].Hidden || page.Annotations[i].Invisible)
                            continue;
                    }

                    RenderAnnotation(page.Annotations[i]);
                }

                renderingSettings.RenderText = renderText;
                renderingSettings.RenderImages = renderImages;
                renderingSettings.RenderGraphics = renderGraphics;
            }
            catch (PdfInvalidPageContentException)
            {
                if (default(PdfRenderingErrorHandling) == errorHandling || PdfRenderingErrorHandling.ThrowExceptionForAnyErrors == errorHandling)
                {
                    throw;
                }
            }
            catch (PdfInvalidDataException)
            {
                if (PdfRenderingErrorHandling.ThrowExceptionForAnyErrors == errorHandling)
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                if (PdfRenderingErrorHandling.ThrowExceptionForAnyErrors == errorHandling)
                {
                    throw;
                }
                PdfRenderingError error = new PdfRenderingError(this.pageIndex, PdfRenderingErrorType.GenericError, ex.Message);
                this.renderingErrors.Add(error);
            }

            return contentServices.Head;
        }

        /// <summary>
        /// Picks an appearance stream, maps its BBox, after its Matrix, onto the annotation Rect,
        /// and draws it as a form XObject with a fresh graphics state whose CTM performs that
        /// mapping.
        /// </summary>
        private void RenderAnnotation(PdfAnnotation annotation)
        {
            PdfCosStream appearanceStream = null;

            // A check widget uses its checked or unchecked normal appearance, depending on its
            // state. Every other annotation uses NormalAppearance.
            PdfCheckWidget checkWidget = annotation as PdfCheckWidget;
            if (checkWidget != null)
            {
                PdfAnnotationAppearance radioAppearance = checkWidget.Checked ? checkWidget.CheckedStateNormalAppearance : checkWidget.UncheckedStateNormalAppearance;
                if (radioAppearance != null)
                {
                    appearanceStream = radioAppearance.CosDictionary as PdfCosStream;
                }
            }
            else if (annotation.NormalAppearance != null)
            {
                appearanceStream = annotation.NormalAppearance.CosDictionary as PdfCosStream;
            }

            // When no appearance exists, it is generated only for annotations that are not check
            // widgets and have a visual rectangle with positive width and height. A check widget
            // with no appearance for its state draws nothing.
            if (appearanceStream == null && checkWidget == null)
            {
                if (annotation.VisualRectangle != null)
                {
                    PdfVisualRectangle vr = annotation.VisualRectangle;
                    if (vr.Width > 0 && vr.Height > 0)
                    {
                        annotation.CreateAppearance(true);
                        if (annotation.NormalAppearance != null)
                            appearanceStream = annotation.NormalAppearance.CosDictionary as PdfCosStream;
                    }
                }
            }

            if (appearanceStream != null)
            {
                // Rect is normalized so that left <= right and bottom <= top. Example: [300 250
                // 100 200] becomes left 100, bottom 200, right 300, top 250, so the size is 200 x
                // 50.
                PdfCosArray annotationBoundingBoxArray = annotation.CosDictionary[PdfNames.Rect] as PdfCosArray;
                if (annotationBoundingBoxArray != null)
                {
                    double annotationLeft, annotationBottom, annotationRight, annotationTop;
                    annotationLeft = annotationBoundingBoxArray.GetElementAsNumber(0);
                    annotationBottom = annotationBoundingBoxArray.GetElementAsNumber(1);
                    annotationRight = annotationBoundingBoxArray.GetElementAsNumber(2);
                    annotationTop = annotationBoundingBoxArray.GetElementAsNumber(3);
                    if (annotationRight < annotationLeft)
                    {
                        double tmp = annotationRight;
                        annotationRight = annotationLeft;
                        annotationLeft = tmp;
                    }
                    if (annotationTop < annotationBottom)
                    {
                        double tmp = annotationTop;
                        annotationTop = annotationBottom;
                        annotationBottom = tmp;
                    }
                    double widthAnnn = annotationRight - annotationLeft;
                    double heightAnnn = annotationTop - annotationBottom;

                    PdfCosArray boundingBoxArray = appearanceStream[PdfNames.BBox] as PdfCosArray;
                    // Nothing is drawn unless the appearance has a BBox and the annotation size is
                    // non-zero and below ushort.MaxValue (65535) on both axes.
                    if (boundingBoxArray != null && widthAnnn != 0 && heightAnnn != 0 && widthAnnn < (double)ushort.MaxValue && heightAnnn < (double)ushort.MaxValue)
                    {
                        double[] bBox = new double[] { boundingBoxArray.GetElementAsNumber(0), boundingBoxArray.GetElementAsNumber(1), boundingBoxArray.GetElementAsNumber(2), boundingBoxArray.GetElementAsNumber(3) };

                        // The BBox corners are normalized in the same way as Rect, before and
                        // after the appearance Matrix maps them, so the scale factors below are
                        // computed from min/max corners.
                        if (bBox[2] < bBox[0])
                        {
                            double tmp = bBox[2];
                            bBox[2] = bBox[0];
                            bBox[0] = tmp;
                        }
                        if (bBox[3] < bBox[1])
                        {
                            double tmp = bBox[3];
                            bBox[3] = bBox[1];
                            bBox[1] = tmp;
                        }

                        PdfCosArray matrixArray = appearanceStream[PdfNames.Matrix] as PdfCosArray;
                        // The appearance Matrix defaults to identity when it is absent.
                        // TransformBox replaces bBox with the box mapped by that matrix.
                        PdfMatrix contentStreamMatrix = matrixArray != null ? MatrixHelper.FromArray(matrixArray) : new PdfMatrix();

                        MatrixHelper.TransformBox(contentStreamMatrix, bBox);

                        // The scale fits the mapped BBox into Rect, and the translation puts its
                        // lower-left corner on the Rect corner. Example: Rect 100,200 to 300,250
                        // with BBox 0,0,100,25 gives scale 2 and 2 and translation 100, 200. A
                        // zero-width mapped box gives scale 0.
                        double scaleX = bBox[2] == bBox[0] ? 0 : widthAnnn / (bBox[2] - bBox[0]);
                        double scaleY = bBox[3] == bBox[1] ? 0 : heightAnnn / (bBox[3] - bBox[1]);

                        double translateX = annotationLeft - bBox[0] * scaleX;
                        double translateY = annotationBottom - bBox[1] * scaleY;

                        PdfRenderingGraphicsState appearanceGraphicsState = new PdfRenderingGraphicsState();
                        appearanceGraphicsState.CTM = new PdfMatrix(scaleX, 0, 0, scaleY, translateX, translateY);

                        // The appearance is drawn through the same path as a Do operator. The
                        // fresh graphics state means no page graphics state is carried into the
                        // annotation.
                        ExecuteXObjectOperator(appearanceStream, appearanceGraphicsState, false);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes every drawing handler of this class to the parser. DetachParserEvents must
        /// remove the same set, or the handlers stay attached to the parser.
        /// </summary>
        private void AttachParserEvents(RenderingContentParser contentParser)
        {
            contentParser.renderClipping += new RenderClippingHandler(RenderClippingEvent);
            contentParser.renderFillAndStroke += new RenderFillAndStrokeHandler(RenderFillAndStrokeEvent);
            contentParser.renderFill += new RenderFillHandler(RenderFillEvent);
            contentParser.renderStroke += new RenderStrokeHandler(RenderStrokeEvent);
            contentParser.paintPath += new PaintPathHandler(PaintPathEvent);
            contentParser.fillAndStrokePath += new FillAndStrokePathHandler(FillAndStrokePathEvent);
            contentParser.clipPath += new ClipPathHandler(ClipPathEvent);
            contentParser.endPath += new EndPathHandler(EndPathEvent);
            contentParser.paintShading += new PaintShadingHandler(PaintShadingEvent);
            contentParser.applySoftMask += new ApplySoftMaskHandler(ApplySoftMaskEvent);
            contentParser.renderImage += new RenderImageHandler(RenderImageEvent);
            contentParser.renderImageMask += new RenderImageHandler(RenderImageMaskEvent);
            contentParser.renderInlineImage += new RenderImageHandler(RenderInlineImageEvent);
            contentParser.executeXObject += new XObjectHandler(ExecuteXObjectOperator);
            contentParser.setPattern += new SetPatternHandler(SetPatternEvent);
            contentParser.processText += new ProcessTextHandler(ProcessTextEvent);
        }

        private void DetachParserEvents(RenderingContentParser contentParser)
        {
            contentParser.renderClipping -= new RenderClippingHandler(RenderClippingEvent);
            contentParser.renderFillAndStroke -= new RenderFillAndStrokeHandler(RenderFillAndStrokeEvent);
            contentParser.renderFill -= new RenderFillHandler(RenderFillEvent);
            contentParser.renderStroke -= new RenderStrokeHandler(RenderStrokeEvent);
            contentParser.paintPath -= new PaintPathHandler(PaintPathEvent);
            contentParser.fillAndStrokePath -= new FillAndStrokePathHandler(FillAndStrokePathEvent);
            contentParser.clipPath -= new ClipPathHandler(ClipPathEvent);
            contentParser.endPath -= new EndPathHandler(EndPathEvent);
            contentParser.paintShading -= new PaintShadingHandler(PaintShadingEvent);
            contentParser.applySoftMask -= new ApplySoftMaskHandler(ApplySoftMaskEvent);
            contentParser.renderImage -= new RenderImageHandler(RenderImageEvent);
            contentParser.renderImageMask -= new RenderImageHandler(RenderImageMaskEvent);
            contentParser.renderInlineImage -= new RenderImageHandler(RenderInlineImageEvent);
            contentParser.executeXObject -= new XObjectHandler(ExecuteXObjectOperator);
            contentParser.setPattern -= new SetPatternHandler(SetPatternEvent);
            contentParser.processText -= new ProcessTextHandler(ProcessTextEvent);
        }

        /// <summary>
        /// Handles renderClipping by saving the builder's graphics state with the output-space CTM.
        /// ExecuteXObjectOperator also calls it to open a form's state scope.
        /// </summary>
        private void RenderClippingEvent(PdfRenderingGraphicsState graphicsState)
        {
            PdfMatrix ctm = new PdfMatrix(graphicsState.CTM);
            ctm.Multiply(resultingMatrix, true);
            renderStateService.SaveGraphicsState(graphicsState, ctm);
        }

        /// <summary>
        /// Handles renderFillAndStroke by restoring the builder's graphics state.
        /// ExecuteXObjectOperator calls it to close the scope opened by RenderClippingEvent.
        /// </summary>
        private void RenderFillAndStrokeEvent(PdfRenderingGraphicsState graphicsState)
        {
            PdfMatrix ctm = new PdfMatrix(graphicsState.CTM);
            ctm.Multiply(resultingMatrix, true);
            renderStateService.RestoreGraphicsState(graphicsState, ctm);
        }

        private void RenderFillEvent(PdfRenderingGraphicsState graphicsState)
        {
            renderStateService.SetBlendMode(graphicsState);
        }

        /// <summary>
        /// Strokes the path. When there is no stroke color space, nothing is drawn. A Pattern color
        /// space with a pattern set is drawn as the pattern clipped to the stroke outline, and
        /// anything else is a plain stroke.
        /// </summary>
        private void RenderStrokeEvent(GraphicPath path, PdfRenderingGraphicsState graphicsState, bool clip)
        {
            PdfMatrix ctm = new PdfMatrix(graphicsState.CTM);
            ctm.Multiply(resultingMatrix, true);

            if (graphicsState.StrokeColorSpace != null)
            {
                if (PdfColorSpaceType.Pattern == graphicsState.StrokeColorSpace.Type && graphicsState.StrokePattern != null)
                {
                    if (graphicsState.StrokePattern.Shading != null)
                    {
                        // The shading is drawn inside a group sized to the stroke bounds. A path
                        // whose bounds have zero or negative width or height is dropped before the
                        // group is opened.
                        double[] pathBounds = renderStateService.ComputePathBounds(path, graphicsState, ctm, true);

                        if (!((pathBounds[2] - pathBounds[0]) > 0 && (pathBounds[3] - pathBounds[1]) > 0))
                        {
                            return;
                        }

                        renderStateService.BeginGroup(pathBounds, graphicsState);
                        renderStateService.SaveGraphicsState(graphicsState, ctm);
                        renderStateService.ClipStrokePath(path, graphicsState, ctm);
                        // The shading gets resultingMatrix and not the combined ctm, so its
                        // placement does not depend on the CTM of the path.
                        renderStateService.FillShading(graphicsState.StrokePattern.Shading, graphicsState, resultingMatrix, false, true);
                        renderStateService.EndClip();
                        // ClipDepth is lowered by one together with EndClip. Keep these two steps
                        // paired. The same pairing appears in PaintPathEvent.
                        graphicsState.ClipDepth--;
                        renderStateService.RestoreGraphicsState(graphicsState, ctm);
                        renderStateService.EndGroup(graphicsState);
                    }
                    else
                    {
                        renderStateService.SaveGraphicsState(graphicsState, ctm);
                        renderStateService.ClipStrokePath(path, graphicsState, ctm);
                        renderStateService.RenderPattern(path, graphicsState, resultingMatrix, true);
                        renderStateService.EndClip();
                        graphicsState.ClipDepth--;
                        renderStateService.RestoreGraphicsState(graphicsState, ctm);
                    }
                }
                else
                    renderStateService.StrokePath(path, graphicsState, ctm, clip);
            }
        }

        /// <summary>
        /// Fills the path following the same three cases as RenderStrokeEvent, using the fill color
        /// space and fill pattern. Unlike the stroke case, a shading fill is not skipped when its
        /// bounds are empty.
        /// </summary>
        private void PaintPathEvent(GraphicPath path, PdfRenderingGraphicsState graphicsState, PdfFillMode fillMode, bool clip)
        {
            PdfMatrix ctm = new PdfMatrix(graphicsState.CTM);
            ctm.Multiply(resultingMatrix, true);

            if (graphicsState.FillColorSpace != null)
            {
                if (PdfColorSpaceType.Pattern == graphicsState.FillColorSpace.Type && graphicsState.FillPattern != null)
                {
                    if (graphicsState.FillPattern.Shading != null)
                    {
                        double[] pathBounds = renderStateService.ComputePathBounds(path, graphicsState, ctm, clip);
                        renderStateService.BeginGroup(pathBounds, graphicsState);
                        renderStateService.SaveGraphicsState(graphicsState, ctm);
                        renderStateService.ClipPath(path, graphicsState, ctm, fillMode, clip);
                        renderStateService.FillShading(graphicsState.FillPattern.Shading, graphicsState, resultingMatrix, clip, false);
                        renderStateService.EndClip();
                        graphicsState.ClipDepth = graphicsState.ClipDepth - 1;
                        renderStateService.RestoreGraphicsState(graphicsState, ctm);
                        renderStateService.EndGroup(graphicsState);
                    }
                    else
                    {
                        renderStateService.SaveGraphicsState(graphicsState, ctm);
                        renderStateService.ClipPath(path, graphicsState, ctm, fillMode, clip);
                        renderStateService.RenderPattern(path, graphicsState, resultingMatrix, clip);
                        renderStateService.EndClip();
                        graphicsState.ClipDepth = graphicsState.ClipDepth - 1;
                        renderStateService.RestoreGraphicsState(graphicsState, ctm);
                    }
                }
                else
                    renderStateService.FillPath(path, graphicsState, ctm, fillMode, clip);
            }
        }

        /// <summary>
        /// Fills before stroking, so the stroke is drawn on top of the fill.
        /// </summary>
        private void FillAndStrokePathEvent(GraphicPath path, PdfRenderingGraphicsState graphicsState, PdfFillMode fillMode, bool clip)
        {
            PaintPathEvent(path, graphicsState, fillMode, clip);
            RenderStrokeEvent(path, graphicsState, clip);
        }

        /// <summary>
        /// Closes the path in place before clipping, so the caller's path object is changed.
        /// </summary>
        private void ClipPathEvent(GraphicPath path, PdfRenderingGraphicsState graphicsState, PdfFillMode fillMode, bool clip)
        {
            PdfMatrix ctm = new PdfMatrix(graphicsState.CTM);
            ctm.Multiply(resultingMatrix, true);
            path.ClosePath();
            renderStateService.ClipPath(path, graphicsState, ctm, fillMode, clip);
        }

        /// <summary>
        /// Closes the most recent clip in the builder. ExecuteXObjectOperator calls it to end the
        /// form's BBox clip.
        /// </summary>
        private void EndPathEvent()
        {
            renderStateService.EndClip();
        }

        /// <summary>
        /// A shading painted directly gets the full output-space ctm, unlike a shading pattern,
        /// which gets resultingMatrix only.
        /// </summary>
        private void PaintShadingEvent(GraphicShading shading, PdfRenderingGraphicsState graphicsState)
        {
            PdfMatrix ctm = new PdfMatrix(graphicsState.CTM);
            ctm.Multiply(resultingMatrix, true);
            renderStateService.FillShading(shading, graphicsState, ctm, true, false);
        }

        /// <summary>
        /// ctm is copied before the multiply, so FillImage receives the CTM without
        /// resultingMatrix. The graphics state's own CTM holds the combined matrix only during the
        /// call, and its six entries are then written back one by one. The two handlers below
        /// follow the same steps.
        /// </summary>
        private void RenderImageEvent(GraphicImage image, PdfRenderingGraphicsState graphicsState)
        {
            PdfMatrix ctm = new PdfMatrix(graphicsState.CTM);

            double m11 = graphicsState.CTM.M11, m12 = graphicsState.CTM.M12, m21 = graphicsState.CTM.M21, m22 = graphicsState.CTM.M22, tx = graphicsState.CTM.TX, ty = graphicsState.CTM.TY;
            graphicsState.CTM.Multiply(resultingMatrix, true);

            renderStateService.FillImage(image, graphicsState, ctm);

            graphicsState.CTM.M11 = m11;
            graphicsState.CTM.M12 = m12;
            graphicsState.CTM.M21 = m21;
            graphicsState.CTM.M22 = m22;
            graphicsState.CTM.TX = tx;
            graphicsState.CTM.TY = ty;
        }

        private void RenderImageMaskEvent(GraphicImage image, PdfRenderingGraphicsState graphicsState)
        {
            PdfMatrix ctm = new PdfMatrix(graphicsState.CTM);

            double m11 = graphicsState.CTM.M11, m12 = graphicsState.CTM.M12, m21 = graphicsState.CTM.M21, m22 = graphicsState.CTM.M22, tx = graphicsState.CTM.TX, ty = graphicsState.CTM.TY;
            graphicsState.CTM.Multiply(resultingMatrix, true);

            renderStateService.FillImageWithMask(image, graphicsState, ctm);

            graphicsState.CTM.M11 = m11;
            graphicsState.CTM.M12 = m12;
            graphicsState.CTM.M21 = m21;
            graphicsState.CTM.M22 = m22;
            graphicsState.CTM.TX = tx;
            graphicsState.CTM.TY = ty;
        }

        private void RenderInlineImageEvent(GraphicImage image, PdfRenderingGraphicsState graphicsState)
        {
            PdfMatrix ctm = new PdfMatrix(graphicsState.CTM);

            double m11 = graphicsState.CTM.M11, m12 = graphicsState.CTM.M12, m21 = graphicsState.CTM.M21, m22 = graphicsState.CTM.M22, tx = graphicsState.CTM.TX, ty = graphicsState.CTM.TY;
            graphicsState.CTM.Multiply(resultingMatrix, true);

            renderStateService.FillImageMask(image, graphicsState, ctm);

            graphicsState.CTM.M11 = m11;
            graphicsState.CTM.M12 = m12;
            graphicsState.CTM.M21 = m21;
            graphicsState.CTM.M22 = m22;
            graphicsState.CTM.TX = tx;
            graphicsState.CTM.TY = ty;
        }

        /// <summary>
        /// Draws a form XObject: it sets up the form CTM, opens optional blend and transparency
        /// groups, saves state, clips to the BBox, parses the content with a nested parser, then
        /// closes everything in reverse order. Annotations, soft masks and Type3 glyphs also go
        /// through here.
        /// </summary>
        private void ExecuteXObjectOperator(PdfCosStream xobject, PdfRenderingGraphicsState graphicsState, bool fillGroup)
        {
            PdfMatrix previousCTM = new PdfMatrix(graphicsState.CTM);

            PdfFormXObject formXObject = new PdfFormXObject(xobject);
            PdfMatrix xobjectMatrix = formXObject.Matrix;

            if (xobjectMatrix != null)
            {
                // The form Matrix is combined into a copy of the caller's CTM. The caller's
                // graphics state is not changed.
                previousCTM.Multiply(xobjectMatrix, false);
            }

            // The form is parsed with a copy of the caller's state, with the new CTM and the state
            // name "FormXObjectGS".
            PdfRenderingGraphicsState appearanceGraphicsState = new PdfRenderingGraphicsState(graphicsState);
            appearanceGraphicsState.CloseSolution = true;
            appearanceGraphicsState.CTM = previousCTM;
            appearanceGraphicsState.CurrentName = "FormXObjectGS";

            PdfCosArray boundingBoxArray = xobject[PdfNames.BBox] as PdfCosArray;
            if (boundingBoxArray != null)
            {
                double[] bBox = CosNumberArray.ToDoubles(boundingBoxArray);

                // A BBox with exactly these corner values is treated as empty, and the form is not
                // drawn.
                if (bBox[0] == 32768 && bBox[1] == 32768 && bBox[2] == -32768 && bBox[3] == -32768)
                {
                    return;
                }

                if (bBox.Length >= 4)
                {
                    GraphicPath group = CreateBoundingBoxGraphicsPath(bBox);

                    // A non-Normal blend mode or a soft mask gets a group of its own. Outside
                    // tiled mode the BBox is first mapped by the form CTM, and BeginBlendGroup
                    // then maps a copy by resultingMatrix.
                    if (graphicsState.BlendMode != PdfBlendMode.Normal || graphicsState.SoftMask != null)
                    {
                        if (!tiledRendering)
                        {
                            MatrixHelper.TransformBox(previousCTM, bBox);
                        }
                        BeginBlendGroup(bBox, appearanceGraphicsState);
                    }

                    PdfTransparencyGroup groupDictionary = formXObject.TransparencyGroup as PdfTransparencyGroup;

                    if (groupDictionary != null)
                    {
                        // When the blend mode is Normal, the BBox is mapped by the form CTM here,
                        // outside tiled mode, before the transparency group is opened.
                        if (graphicsState.BlendMode == PdfBlendMode.Normal)
                        {
                            if (!tiledRendering)
                            {
                                MatrixHelper.TransformBox(previousCTM, bBox);
                            }
                        }
                        BeginTransparencyGroup(bBox, appearanceGraphicsState, groupDictionary);
                    }

                    // Saves state and then clips to the untransformed BBox path under the form
                    // CTM. EndPathEvent and RenderFillAndStrokeEvent after parsing undo these two
                    // steps in reverse order.
                    RenderClippingEvent(appearanceGraphicsState);

                    previousCTM = appearanceGraphicsState.CTM;

                    ClipPathEvent(group, appearanceGraphicsState, PdfFillMode.NonZeroWinding, false);

                    RenderingContentParser contentParser = new RenderingContentParser(appearanceGraphicsState, freeVectorGlyphsMap, this.pageIndex, renderingErrors);
                    contentParser.EnableNode = errorHandling;
                    contentParser.currentReason = fontSubstitution;
                    contentParser.Context = new PdfFormXObject(xobject);
                    contentParser.RebuildView = imageDecoderContext;

                    internalContentParsers.Add(contentParser);

                    AttachParserEvents(contentParser);

                    try
                    {
                        // The third argument is false here, while the page parse passes true.
                        contentParser.ParseContent(xobject.DecodedStream, true, false);
                    }
                    catch (PdfInvalidPageContentException)
                    {
                        // Follows the same rule as the page-level PdfInvalidPageContentException
                        // handler in RenderContent. Other exceptions are not caught here and reach
                        // the caller's handler.
                        if (default(PdfRenderingErrorHandling) == errorHandling || PdfRenderingErrorHandling.ThrowExceptionForAnyErrors == errorHandling)
                        {
                            throw;
                        }
                    }

                    contentParser.HandleEndParsing();

                    DetachParserEvents(contentParser);

                    bool removed = internalContentParsers.Remove(contentParser);

                    EndPathEvent();

                    RenderFillAndStrokeEvent(appearanceGraphicsState);

                    // Groups are closed in the reverse order of opening: the transparency group
                    // first, then the blend group. The caller's state is passed, not the form's
                    // copy.
                    if (groupDictionary != null)
                    {
                        EndTransparencyGroup(graphicsState, groupDictionary);
                    }

                    if (graphicsState.BlendMode != PdfBlendMode.Normal || graphicsState.SoftMask != null)
                    {
                        EndBlendGroup(graphicsState);
                    }
                }
            }
        }

        /// <summary>
        /// When a soft mask is set, the mask group is drawn between BeginSoftMask and EndSoftMask.
        /// SetSoftMask is then applied in every case, with or without a mask.
        /// </summary>
        private void ApplySoftMaskEvent(PdfRenderingGraphicsState graphicsState)
        {
            if (graphicsState.SoftMask != null)
            {
                double[] maskboundingBox = CosNumberArray.ToDoubles(graphicsState.SoftMask.Mask.CosDictionary[PdfNames.BBox] as PdfCosArray);

                PdfMatrix maskAppearanceCTM = new PdfMatrix(graphicsState.CTM);

                PdfMatrix pageCTM = graphicsState.CTM;

                if (graphicsState.SoftMask.Mask.Matrix != null)
                {
                    maskAppearanceCTM.Multiply(graphicsState.SoftMask.Mask.Matrix, false);
                }

                // Outside tiled mode the mask BBox is mapped by the mask CTM and then by
                // resultingMatrix. In tiled mode the box is left as it is, and the state's CTM is
                // swapped to the mask CTM for BeginSoftMask and restored right after.
                if (!tiledRendering)
                {
                    MatrixHelper.TransformBox(maskAppearanceCTM, maskboundingBox);
                    MatrixHelper.TransformBox(resultingMatrix, maskboundingBox);
                }
                else
                {
                    graphicsState.CTM = maskAppearanceCTM;
                }

                renderStateService.BeginSoftMask(maskboundingBox, graphicsState);

                graphicsState.CTM = pageCTM;

                // The mask content is drawn with no soft mask, Normal blending and full alpha.
                // Because SoftMask is null in this state, ExecuteXObjectOperator opens no blend
                // group for the mask itself.
                PdfRenderingGraphicsState softMaskGraphicsState = new PdfRenderingGraphicsState(graphicsState);
                softMaskGraphicsState.SoftMask = null;
                softMaskGraphicsState.BlendMode = PdfBlendMode.Normal;
                softMaskGraphicsState.FillAlpha = 1;
                softMaskGraphicsState.StrokeAlpha = 1;

                // The mask's TransparencyGroup is cleared only for the duration of the draw and
                // then put back, because graphicsState.SoftMask still refers to the same mask
                // object afterwards.
                PdfGroupXObject mgo = graphicsState.SoftMask.Mask.TransparencyGroup;
                graphicsState.SoftMask.Mask.TransparencyGroup = null;
                ExecuteXObjectOperator(graphicsState.SoftMask.Mask.CosDictionary as PdfCosStream, softMaskGraphicsState, false);
                graphicsState.SoftMask.Mask.TransparencyGroup = mgo;

                renderStateService.EndSoftMask(graphicsState);
            }

            renderStateService.SetSoftMask(graphicsState);
        }

        /// <summary>
        /// Builds a five-item path from a box of at least four numbers. The first four items carry
        /// the corners (x0,y0), (x2,y1), (x2,y3) and (x0,y3), and the last item has no points.
        /// Example: box 0,0,100,50 gives (0,0), (100,0), (100,50), (0,50).
        /// </summary>
        private GraphicPath CreateBoundingBoxGraphicsPath(double[] bBox)
        {
            GraphicPathItem item1 = new GraphicPathItem();
            item1.ItemCommand = 1;
            item1.Points = new double[] { bBox[0], bBox[1] };

            GraphicPath group = new GraphicPath(item1);

            GraphicPathItem item2 = new GraphicPathItem();
            item2.ItemCommand = 2;
            item2.Points = new double[] { bBox[2], bBox[1] };

            group.AddItem(item2);

            GraphicPathItem item3 = new GraphicPathItem();
            item3.ItemCommand = 2;
            item3.Points = new double[] { bBox[2], bBox[3] };

            group.AddItem(item3);

            GraphicPathItem item4 = new GraphicPathItem();
            item4.ItemCommand = 2;
            item4.Points = new double[] { bBox[0], bBox[3] };

            group.AddItem(item4);

            GraphicPathItem item5 = new GraphicPathItem();
            item5.ItemCommand = 6;
            item5.Points = new double[] { };

            group.AddItem(item5);

            return group;
        }

        /// <summary>
        /// Opens a tile in the builder using the pattern's own CTM combined with resultingMatrix.
        /// EndTilingPattern closes it.
        /// </summary>
        private void BeginTilingPattern(GraphicPattern tilingPattern, PdfRenderingGraphicsState graphicsState)
        {
            PdfMatrix ctm = new PdfMatrix(graphicsState.CTM);
            ctm.Multiply(resultingMatrix, true);
            renderStateService.BeginPatternTile(tilingPattern, graphicsState, ctm);
        }

        private void EndTilingPattern(GraphicPattern tilingPattern)
        {
            renderStateService.EndPatternTile(tilingPattern);
        }

        /// <summary>
        /// Only PatternType 1 is handled (1 is also the default). Other types change nothing.
        /// PaintType 1 gives a colored tiling pattern and any other value an uncolored one. XStep
        /// and YStep default to 0.
        /// </summary>
        private void SetPatternEvent(PdfCosDictionary cosObject, PdfRenderingGraphicsState graphicsState, bool stroke)
        {
            int patternType = (int)cosObject.GetKeyValueAsNumber(PdfNames.PatternType, 1);

            if (patternType == 1)
            {
                PdfTilingPattern tlnPattern = null;

                int paintType = (int)cosObject.GetKeyValueAsNumber(PdfNames.PaintType, 1);

                if (paintType == 1)
                {
                    tlnPattern = new PdfColoredTilingPattern(1, 1);
                }
                else
                {
                    tlnPattern = new PdfUncoloredTilingPattern(1, 1);
                }

                tlnPattern.PatternContainer = new PdfFormXObject(cosObject as PdfCosStream);

                GraphicPattern tilingPattern = new GraphicPattern();
                tilingPattern.XStep = cosObject.GetKeyValueAsNumber(PdfNames.XStep, 0);
                tilingPattern.YStep = cosObject.GetKeyValueAsNumber(PdfNames.YStep, 0);

                // The pattern Matrix defaults to identity. The tile is drawn in a fresh graphics
                // state whose CTM is this matrix alone, independent of the current page CTM.
                double[] matrix = new double[] { 1, 0, 0, 1, 0, 0 };
                PdfCosArray matrixArray = cosObject[PdfNames.Matrix] as PdfCosArray;
                if (matrixArray != null)
                {
                    matrix = CosNumberArray.ToDoubles(matrixArray);
                }

                tilingPattern.Matrix = new PdfMatrix(matrix[0], matrix[1], matrix[2], matrix[3], matrix[4], matrix[5]);

                PdfRenderingGraphicsState tilingGraphicsState = new PdfRenderingGraphicsState();
                tilingGraphicsState.CTM = new PdfMatrix(tilingPattern.Matrix);

                PdfCosArray boundingBoxArray = cosObject[PdfNames.BBox] as PdfCosArray;
                if (boundingBoxArray != null)
                {
                    double[] bBox = CosNumberArray.ToDoubles(boundingBoxArray);

                    // The pattern cell is parsed between BeginPatternTile and EndPatternTile with
                    // the same handlers, so its drawing is recorded as the tile content. This
                    // parser is not added to internalContentParsers.
                    if (bBox.Length >= 4)
                    {
                        tilingPattern.Bbox = bBox;
                        BeginTilingPattern(tilingPattern, tilingGraphicsState);

                        RenderingContentParser contentParser = new RenderingContentParser(tilingGraphicsState, freeVectorGlyphsMap, this.pageIndex, renderingErrors);
                        contentParser.Context = tlnPattern.PatternContainer;
                        contentParser.RebuildView = imageDecoderContext;

                        AttachParserEvents(contentParser);

                        contentParser.ParseContent((cosObject as PdfCosStream).DecodedStream, true, true);

                        DetachParserEvents(contentParser);

                        EndTilingPattern(tilingPattern);
                    }
                }

                double[] components;
                PdfPatternColorSpace patternColorSpace;

                // The pattern is stored as the stroke or the fill pattern. The current color
                // components are read from the same side.
                if (stroke)
                {
                    components = graphicsState.StrokeColor;
                    graphicsState.StrokePattern = tilingPattern;
                    patternColorSpace = graphicsState.StrokeColorSpace as PdfPatternColorSpace;
                }
                else
                {
                    components = graphicsState.FillColor;
                    graphicsState.FillPattern = tilingPattern;
                    patternColorSpace = graphicsState.FillColorSpace as PdfPatternColorSpace;
                }

                // For PaintType 2 the color comes from the current components, read in the base
                // color space named by the second entry of the pattern color space array. Only
                // DeviceRGB, DeviceCMYK and DeviceGray are converted.
                if (paintType == 2)
                {
                    PdfColorSpace sourceColorSpace = null;

                    PdfCosArray colorSpaceArray = patternColorSpace.CosObject as PdfCosArray;

                    if (colorSpaceArray != null)
                    {
                        if (colorSpaceArray.Length > 1)
                        {
                            PdfCosName colorSpaceName = colorSpaceArray[1] as PdfCosName;
                            if (colorSpaceName != null)
                            {
                                switch (colorSpaceName.Value)
                                {
                                    case "/DeviceRGB":
                                        sourceColorSpace = new PdfRgbColorSpace();
                                        break;
                                    case "/DeviceCMYK":
                                        sourceColorSpace = new PdfCmykColorSpace();
                                        break;
                                    case "/DeviceGray":
                                        sourceColorSpace = new PdfGrayColorSpace();
                                        break;
                                }

                                if (sourceColorSpace != null)
                                {
                                    byte[] rgb = new byte[3];
                                    sourceColorSpace.ConvertToRgb(components, 0, rgb, 0);
                                    // The color is packed as opaque ARGB. Example: rgb (255, 0, 0)
                                    // gives 0xFF000000 + 0xFF0000 = 0xFFFF0000, kept in an int
                                    // through an unchecked cast.
                                    tilingPattern.ArgbFill = (unchecked((int)0xFF000000)) + (rgb[0] << 16) + (rgb[1] << 8) + rgb[2];
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Type3-style fonts (generatorAvailable) are drawn by running glyph procedures. Other
        /// fonts are turned into one combined outline path, which is then painted or clipped
        /// according to the text rendering mode.
        /// </summary>
        private void ProcessTextEvent(PdfRenderingGraphicsState graphicsState)
        {
            PdfMatrix ctm = new PdfMatrix(graphicsState.CTM);
            ctm.Multiply(resultingMatrix, true);

            if (graphicsState.Font.SharedProgram.Program.Kind == FontProgramKind.generatorAvailable)
            {
                RenderGlyphProcedures(graphicsState);
            }
            else
            {
                PdfMatrix textMatrix = null;
                GraphicPath textGp = new GraphicPath();

                // Each glyph outline is mapped by the text matrix with its translation replaced by
                // the glyph position. A move to that position is added in front and the path is
                // closed. Glyphs without a vector outline add nothing.
                for (int i = 0; i < graphicsState.ActiveGlyphs.Count; i++)
                {
                    textMatrix = new PdfMatrix(graphicsState.FormatTemplate);
                    textMatrix.TX = graphicsState.ActiveGlyphs[i].X;
                    textMatrix.TY = graphicsState.ActiveGlyphs[i].Y;

                    if (graphicsState.ActiveGlyphs[i].VectorGlyph != null)
                    {
                        for (int j = 0; j < graphicsState.ActiveGlyphs[i].VectorGlyph.Paths.Count; j++)
                        {
                            GraphicPath gp = new GraphicPath(graphicsState.ActiveGlyphs[i].VectorGlyph.Paths[j]);
                            gp.Transform(textMatrix);
                            gp.PrependMoveTo(textMatrix.TX, textMatrix.TY);
                            gp.ClosePath();
                            textGp.Append(gp);
                        }
                    }
                }

                textGp.RemoveFirstItem();

                // A clip path collected by earlier ClipText runs is applied and cleared before
                // text is drawn in any other mode.
                if (graphicsState.TextRenderingMode != PdfTextRenderingMode.ClipText)
                {
                    if (graphicsState.ClippingPath != null)
                    {
                        ClipPathEvent(graphicsState.ClippingPath, graphicsState, PdfFillMode.NonZeroWinding, false);
                        graphicsState.ClippingPath = null;
                    }
                }

                switch (graphicsState.TextRenderingMode)
                {
                    case PdfTextRenderingMode.FillText:
                        PaintPathEvent(textGp, graphicsState, PdfFillMode.NonZeroWinding, true);
                        break;
                    case PdfTextRenderingMode.StrokeText:
                        RenderStrokeEvent(textGp, graphicsState, true);
                        break;
                    case PdfTextRenderingMode.FillStrokeText:
                        PaintPathEvent(textGp, graphicsState, PdfFillMode.NonZeroWinding, true);
                        RenderStrokeEvent(textGp, graphicsState, true);
                        break;
                    case PdfTextRenderingMode.FillAndClipText:
                        PaintPathEvent(textGp, graphicsState, PdfFillMode.NonZeroWinding, true);
                        ClipPathEvent(textGp, graphicsState, PdfFillMode.NonZeroWinding, true);
                        break;
                    case PdfTextRenderingMode.StrokeAndClipText:
                        RenderStrokeEvent(textGp, graphicsState, true);
                        ClipPathEvent(textGp, graphicsState, PdfFillMode.NonZeroWinding, true);
                        break;
                    case PdfTextRenderingMode.FillStrokeAndClipText:
                        PaintPathEvent(textGp, graphicsState, PdfFillMode.NonZeroWinding, true);
                        RenderStrokeEvent(textGp, graphicsState, true);
                        ClipPathEvent(textGp, graphicsState, PdfFillMode.NonZeroWinding, true);
                        break;
                    // ClipText only collects: the outline is appended to any pending clipping
                    // path, and the clip is applied by the next text event that uses a different
                    // mode.
                    case PdfTextRenderingMode.ClipText:
                        if (graphicsState.ClippingPath != null)
                        {
                            graphicsState.ClippingPath.Append(textGp);
                        }
                        else
                            graphicsState.ClippingPath = textGp;
                        break;
                }
            }
        }

        /// <summary>
        /// Each glyph procedure runs as a small form XObject. Its CTM is the text-time CTM combined
        /// with the glyph's text matrix, and it uses the font matrix as the form Matrix and the
        /// font resources.
        /// </summary>
        private void RenderGlyphProcedures(PdfRenderingGraphicsState graphicsState)
        {
            PdfMatrix initialCtm = new PdfMatrix(graphicsState.CTM);
            PdfMatrix textMatrix = null;

            Type3FontProgram vectorFontGlyph = graphicsState.Font.SharedProgram.Program as Type3FontProgram;

            // A font without Resources is given the page Resources. This writes into the font
            // dictionary itself, so the change remains after this call.
            if (graphicsState.FontDictionary[PdfNames.Resources] == null)
            {
                graphicsState.FontDictionary[PdfNames.Resources] = page.CosDictionary[PdfNames.Resources];
            }

            // Works on a copy of the state. Stroke color and color space are set to the fill
            // values, so glyph procedures that stroke use the fill color.
            graphicsState = new PdfRenderingGraphicsState(graphicsState);

            graphicsState.StrokeColor = graphicsState.FillColor;
            graphicsState.StrokeColorSpace = graphicsState.FillColorSpace;

            double[] advanceWidth = new double[3];

            for (int i = 0; i < graphicsState.ActiveGlyphs.Count; i++)
            {
                textMatrix = new PdfMatrix(graphicsState.FormatTemplate);
                textMatrix.TX = graphicsState.ActiveGlyphs[i].X;
                textMatrix.TY = graphicsState.ActiveGlyphs[i].Y;

                graphicsState.CTM = new PdfMatrix(initialCtm);
                graphicsState.CTM.Multiply(textMatrix);

                PdfMatrix glyphMatrix = vectorFontGlyph.JoinEditor; // glyph matrix
                PdfStream glyphCosStream = vectorFontGlyph.RebuildRegistry(graphicsState.ActiveGlyphs[i].GlyphIndex);
                if (glyphCosStream != null)
                {
                    // The synthetic BBox is the third metric value times 10 on each side, with 10
                    // used when that value is 0. Example: 0 becomes 10, giving a box from -100 to
                    // 100. A value of 500 gives a box from -5000 to 5000.
                    graphicsState.Font.GetMetrics(graphicsState.ActiveGlyphs[i].GlyphIndex, advanceWidth);
                    if (advanceWidth[2] == 0)
                        advanceWidth[2] = 10;

                    glyphCosStream.Position = 0;

                    // The glyph stream is copied into a new stream object, so the BBox, Matrix and
                    // Resources entries set below are attached to the copy only.
                    byte[] data = new byte[glyphCosStream.Length];
                    int r = glyphCosStream.Read(data, 0, data.Length);

                    PdfCosStream gcs = new PdfCosStream();
                    gcs.Stream = data;

                    PdfCosArray bBox = new PdfCosArray();
                    bBox.Add(new PdfCosNumber(-advanceWidth[2] * 10));
                    bBox.Add(new PdfCosNumber(-advanceWidth[2] * 10));
                    bBox.Add(new PdfCosNumber(advanceWidth[2] * 10));
                    bBox.Add(new PdfCosNumber(advanceWidth[2] * 10));
                    gcs[PdfNames.BBox] = bBox;

                    PdfCosArray matrix = new PdfCosArray();
                    matrix.Add(new PdfCosNumber(glyphMatrix.M11));
                    matrix.Add(new PdfCosNumber(glyphMatrix.M12));
                    matrix.Add(new PdfCosNumber(glyphMatrix.M21));
                    matrix.Add(new PdfCosNumber(glyphMatrix.M22));
                    matrix.Add(new PdfCosNumber(glyphMatrix.TX));
                    matrix.Add(new PdfCosNumber(glyphMatrix.TY));
                    gcs[PdfNames.Matrix] = matrix;

                    gcs[PdfNames.Resources] = graphicsState.FontDictionary[PdfNames.Resources];

                    ExecuteXObjectOperator(gcs, graphicsState, true);
                }
            }
        }

        /// <summary>
        /// The builder receives both the BBox it was given and a copy mapped by resultingMatrix,
        /// together with the output-space CTM.
        /// </summary>
        private void BeginTransparencyGroup(double[] xobjectBbox, PdfRenderingGraphicsState graphicsState, PdfTransparencyGroup groupDictionary)
        {
            PdfMatrix ctm = new PdfMatrix(graphicsState.CTM);
            ctm.Multiply(resultingMatrix, true);

            double[] paintingBbox = new double[xobjectBbox.Length];
            Array.Copy(xobjectBbox, paintingBbox, xobjectBbox.Length);
            MatrixHelper.TransformBox(resultingMatrix, paintingBbox);

            renderStateService.BeginTransparencyGroup(xobjectBbox, paintingBbox, graphicsState, ctm, groupDictionary);
        }

        private void EndTransparencyGroup(PdfRenderingGraphicsState graphicsState, PdfTransparencyGroup groupDictionary)
        {
            renderStateService.EndTransparencyGroup(graphicsState, groupDictionary);
        }

        /// <summary>
        /// A copy of the box is mapped by resultingMatrix, so the caller's array is not changed by
        /// this step.
        /// </summary>
        private void BeginBlendGroup(double[] xobjectBbox, PdfRenderingGraphicsState graphicsState)
        {
            double[] paintingBbox = new double[xobjectBbox.Length];
            Array.Copy(xobjectBbox, paintingBbox, xobjectBbox.Length);
            MatrixHelper.TransformBox(resultingMatrix, paintingBbox);

            renderStateService.BeginGroup(paintingBbox, graphicsState);
        }

        private void EndBlendGroup(PdfRenderingGraphicsState graphicsState)
        {
            renderStateService.EndGroup(graphicsState);
        }
    }
}
