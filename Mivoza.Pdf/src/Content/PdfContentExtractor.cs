/*
 * Pulls content out of one PDF page: text fragments, plain text, lines, words, text search hits,
 * visual objects, images, color spaces, an optional content group and content stream operators.
 * Most extractors read the page's Contents array, hand the streams to a dedicated content parser,
 * then map the results from page space to visual space with PdfPageHelper.PageToVisual. Text,
 * lines, words and search all build on ExtractTextFragments<T>, and text, lines and search use the
 * same two spacing thresholds to decide where spaces and line breaks fall. The instance's
 * encodings collection is handed to every extraction context, so it is shared across calls on the
 * same extractor.
 */
namespace Mivoza.Pdf.Content
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Text.RegularExpressions;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Core.Encodings;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Graphics.Operators;
    using Mivoza.Pdf.NetStandard;
    using Mivoza.Pdf.Transforms;

    /// <summary>
    /// Represents PDF content extractor.
    /// </summary>
    public class PdfContentExtractor
    {
        /// <summary>
        /// Page whose Contents, Resources and boxes every extraction method reads; it is set once
        /// in the constructor and never replaced.
        /// </summary>
        PdfPage page;

        /// <summary>
        /// Creates a new PDF content extractor instance.
        /// </summary>
        /// <param name="page">A PDF page.</param>
        public PdfContentExtractor(PdfPage page)
        {
            this.page = page;
            // Starts empty and is the same object on every call, because the extraction methods
            // assign it to the context on each run.
            this.encodings = new PdfEncodingCollection();
        }

        /// <summary>
        /// Encodings.
        /// </summary>
        public PdfEncodingCollection Encodings
        {
            get
            {
                return this.encodings;
            }
        }

        /// <summary>
        /// Shared by each extraction context so that encodings found on one call stay in this
        /// collection for later calls.
        /// </summary>
        PdfEncodingCollection encodings;
        /// <summary>
        /// Fraction of a fragment's TransformedFontSize that two fragments' vertical positions must
        /// differ by before they count as separate lines; with a font size of 10 the threshold is
        /// 3.
        /// </summary>
        double heightModifier = .3;
        /// <summary>
        /// Fraction of TransformedFontSize that the horizontal gap between fragments must exceed
        /// before a space is inserted; with a font size of 10 the threshold is 1.28. It is also
        /// passed to PdfTextLine.Parse.
        /// </summary>
        double spaceModifier = .128;

        /// <summary>
        /// Runs a plain PdfContentParser over each stream of the Contents array, one stream at a
        /// time, then calls HandleEndParsing once after the last. It does nothing when Contents is
        /// not an array.
        /// </summary>
        internal void UpdateActivator()
        {
            PdfCosArray contentArray = this.page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;

            if (contentArray != null)
            {
                PdfContentParser parser = new PdfContentParser();

                for (int i = 0; i < contentArray.Length; ++i)
                {
                    PdfCosStream stream = contentArray[i] as PdfCosStream;

                    if (stream != null)
                    {
                        // Entries of the Contents array that are not streams are skipped instead
                        // of failing.
                        parser.ParseContent(stream.DecodedStream, false, false);
                    }
                }

                // Called once, after all streams, so the parser sees the page's streams as one
                // continuous sequence.
                parser.HandleEndParsing();
            }
        }

        /// <summary>
        /// Extracts page color spaces.
        /// </summary>
        /// <returns>A color space collection.</returns>
        public PdfColorSpaceCollection ExtractColorSpaces()
        {
            // Builds one color space per key in the page's ColorSpace resource dictionary, in the
            // order the dictionary yields its keys.
            List<PdfColorSpace> colorSpaces = new List<PdfColorSpace>();

            PdfCosDictionary resources = this.page.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

            if (resources != null)
            {
                PdfCosDictionary csDictionary = resources[PdfNames.ColorSpace] as PdfCosDictionary;

                if (csDictionary != null)
                {
                    foreach (string name in csDictionary.Keys)
                    {
                        PdfColorSpace colorSpace = PdfColorSpace.CreateFromCosColorSpace(csDictionary[name]);
                        colorSpaces.Add(colorSpace);
                    }
                }
            }

            // With no Resources or no ColorSpace dictionary the list stays empty, so an empty
            // collection is returned rather than null.
            return new PdfColorSpaceCollection(colorSpaces);
        }

        /// <summary>
        /// Extracts content visual elements (texts, images, paths, etc).
        /// </summary>
        /// <param name="includeImageData">If true, image data will be included with extracted images.</param>
        /// <returns>A PDF visual objects collection.</returns>
        public PdfVisualObjectCollection ExtractVisualObjects(bool includeImageData)
        {
            // Same as calling the two-flag overload with keepGraphicContainers false.
            return ExtractVisualObjects(includeImageData, false);
        }

        /// <summary>
        /// Extracts content visual elements (texts, images, paths, etc)
        /// </summary>
        /// <param name="includeImageData">If true, image data will be included with extracted images.</param>
        /// <param name="keepGraphicContainers">if true, keeps graphic containers not visible in the content. Graphic containers are paths with no paint operators like path filling or stroking.</param>
        /// <returns></returns>
        public PdfVisualObjectCollection ExtractVisualObjects(bool includeImageData, bool keepGraphicContainers)
        {
            // A new context is made per call, so nothing cached in it is reused between calls
            // through this overload.
            return ExtractVisualObjects(includeImageData, keepGraphicContainers, new PdfContentExtractionContext());
        }

        /// <summary>
        /// Extracts content visual elements (texts, images, paths, etc)
        /// </summary>
        /// <param name="includeImageData">If true, image data will be included with extracted images.</param>
        /// <param name="keepGraphicContainers">if true, keeps graphic containers not visible in the content. Graphic containers are paths with no paint operators like path filling or stroking.</param>
        /// <param name="context">An extraction context to control what to extract or improve efficiency by re-using encodings resources.</param>
        /// <returns>A PDF visual objects collection.</returns>
        public PdfVisualObjectCollection ExtractVisualObjects(bool includeImageData, bool keepGraphicContainers, PdfContentExtractionContext context)
        {
            // Only the context is checked; the flags have no invalid values.
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            PdfVisualObjectCollection visualObjects = new PdfVisualObjectCollection(new List<PdfVisualObject>());

            // When Contents is not an array, the empty collection made above is returned.
            PdfCosArray contentArray = this.page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;

            if (contentArray != null)
            {
                // The -1 is passed to the parser constructor as given.
                VisualObjectContentParser parser = new VisualObjectContentParser((PdfContentStreamContainer)this.page, -1);

                // The context's RenderOptions are overwritten on each call, so a context reused
                // between pages always carries the current page's resources.
                context.RenderOptions.Resources = this.page.ContentStreamContainer;
                context.RenderOptions.Encodings = this.encodings;
                // Uncheck carries includeImageData and ListDevice carries keepGraphicContainers
                // into the parser.
                context.RenderOptions.Uncheck = includeImageData;
                context.RenderOptions.ListDevice = keepGraphicContainers;
                parser.Context = context.RenderOptions;

                // All streams are concatenated into one buffer so the parser handles them as a
                // single content stream, with state such as graphics state carrying across stream
                // boundaries.
                PdfBlockStream compoundStream = new PdfBlockStream();

                for (int i = 0; i < contentArray.Length; ++i)
                {
                    PdfCosStream stream = contentArray[i] as PdfCosStream;

                    if (stream != null)
                    {
                        // The InternalStream position is saved before DecodedStream is copied and
                        // restored afterwards, so this read leaves the stream at the position it
                        // had before.
                        long pos = stream.InternalStream.Position;
                        stream.DecodedStream.WriteTo(compoundStream);
                        stream.InternalStream.Position = pos;

                        // A line feed (byte 10) goes between streams so a token ending one stream
                        // and one starting the next are not joined into a single token.
                        compoundStream.WriteByte(10);
                    }
                }

                // The buffer is rewound after writing, or the parser would start reading at its
                // end.
                compoundStream.Position = 0;
                parser.ParseContent(compoundStream, true, true);
                // Must run after parsing: the parser's objects are still in page space, and
                // FixBounds rewrites them in place to visual space before they are wrapped.
                FixBounds(parser.VisualObjects);
                visualObjects = new PdfVisualObjectCollection(parser.VisualObjects);
            }

            return visualObjects;
        }

        /// <summary>
        /// Converts in place every coordinate held by the visual objects from page space to visual
        /// space, using the page's boxes and rotation through PageToVisual. Each object type keeps
        /// its points differently, so each branch walks its own corner or point arrays.
        /// </summary>
        void FixBounds(IList<PdfVisualObject> symList)
        {
            for (int i = 0; i < symList.Count; ++i)
            {
                // Type is checked first and the object is then cast, so each branch assumes the
                // type and the runtime class agree.
                if (symList[i].Type == PdfVisualObjectType.Image)
                {
                    PdfImageVisualObject imgVisualObject = symList[i] as PdfImageVisualObject;

                    for (int n = 0; n < imgVisualObject.Image.ImageCorners.Length; ++n)
                    {
                        // Each corner is replaced by its converted value.
                        imgVisualObject.Image.ImageCorners[n] = PdfPageHelper.PageToVisual(imgVisualObject.Image.ImageCorners[n], this.page);
                    }
                }
                else if (symList[i].Type == PdfVisualObjectType.FormXObject)
                {
                    PdfFormXObjectVisualObject frmVisualObject = symList[i] as PdfFormXObjectVisualObject;

                    for (int n = 0; n < frmVisualObject.FormXObjectCorners.Length; ++n)
                    {
                        frmVisualObject.FormXObjectCorners[n] = PdfPageHelper.PageToVisual(frmVisualObject.FormXObjectCorners[n], this.page);
                    }

                    // Form XObjects hold their own list of visual objects; recursion converts them
                    // too, to any depth of nesting.
                    FixBounds(frmVisualObject.VisualObjects);
                }
                else if (symList[i].Type == PdfVisualObjectType.Text)
                {
                    PdfTextFragment command = (symList[i] as PdfTextVisualObject).TextFragment;

                    for (int n = 0; n < command.Glyphs.Count; ++n)
                    {
                        PdfTextGlyph glyph = command.Glyphs[n];

                        for (int j = 0; j < glyph.GlyphCorners.Length; ++j)
                        {
                            glyph.GlyphCorners[j] = PdfPageHelper.PageToVisual(glyph.GlyphCorners[j], this.page);
                        }
                    }

                    // A fragment with no glyphs keeps its corners unchanged, because there are no
                    // glyph corners to rebuild them from.
                    if (command.Glyphs.Count > 0)
                    {
                        // The fragment box is rebuilt from converted glyph boxes: corners 0 and 3
                        // come from the first glyph and corners 1 and 2 from the last, so it spans
                        // from the start of the first glyph to the end of the last.
                        command.FragmentCorners[0] = command.Glyphs[0].GlyphCorners[0];
                        command.FragmentCorners[1] = command.Glyphs[command.Glyphs.Count - 1].GlyphCorners[1];
                        command.FragmentCorners[2] = command.Glyphs[command.Glyphs.Count - 1].GlyphCorners[2];
                        command.FragmentCorners[3] = command.Glyphs[0].GlyphCorners[3];
                    }
                }
                else if (symList[i].Type == PdfVisualObjectType.Path)
                {
                    // Path items can have a null Points array; those are skipped for conversion.
                    PdfPathVisualObject pathVisualObject = symList[i] as PdfPathVisualObject;

                    for (int n = 0; n < pathVisualObject.PathItems.Count; ++n)
                    {
                        if (pathVisualObject.PathItems[n].Points != null)
                        {
                            for (int p = 0; p < pathVisualObject.PathItems[n].Points.Length; ++p)
                            {
                                pathVisualObject.PathItems[n].Points[p] = PdfPageHelper.PageToVisual(pathVisualObject.PathItems[n].Points[p], this.page);
                            }
                        }

                        // After conversion, a rotated page can swap which corner is lower-left.
                        // Rectangle points are reordered into minimum and maximum corners:
                        // (100,50) and (20,80) become (20,50) and (100,80).
                        if (pathVisualObject.PathItems[n].Type == PdfPathItemType.Rectangle)
                        {
                            PdfPoint p1 = new PdfPoint(Math.Min(pathVisualObject.PathItems[n].Points[0].X, pathVisualObject.PathItems[n].Points[1].X), Math.Min(pathVisualObject.PathItems[n].Points[0].Y, pathVisualObject.PathItems[n].Points[1].Y));
                            PdfPoint p2 = new PdfPoint(Math.Max(pathVisualObject.PathItems[n].Points[0].X, pathVisualObject.PathItems[n].Points[1].X), Math.Max(pathVisualObject.PathItems[n].Points[0].Y, pathVisualObject.PathItems[n].Points[1].Y));
                            pathVisualObject.PathItems[n].Points[0] = p1;
                            pathVisualObject.PathItems[n].Points[1] = p2;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Extracts page images.
        /// </summary>
        /// <param name="includeImageData">If true, the image data will be included with extracted images.</param>
        /// <returns>A PDF visual images collection.</returns>
        public PdfVisualImageCollection ExtractImages(bool includeImageData)
        {
            // Returns this empty collection when Contents is not an array.
            PdfVisualImageCollection visualImages = new PdfVisualImageCollection(new List<PdfVisualImage>());

            PdfCosArray contentArray = this.page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;

            if (contentArray != null)
            {
                ImageContentParser visualSniffer = new ImageContentParser();

                // ProcessImages carries includeImageData; Context gives the parser the page's
                // resources.
                visualSniffer.ProcessImages = includeImageData;
                visualSniffer.Context = page.ContentStreamContainer;

                for (int i = 0; i < contentArray.Length; ++i)
                {
                    PdfCosStream stream = contentArray[i] as PdfCosStream;

                    if (stream != null)
                    {
                        long pos = stream.InternalStream.Position;
                        // Unlike the text and visual object paths, streams are parsed one at a
                        // time and are not concatenated, with HandleEndParsing called once after
                        // the last.
                        visualSniffer.ParseContent(stream.DecodedStream, false, false);
                        stream.InternalStream.Position = pos;
                    }
                }

                // The parser's image list is read only after end of parsing.
                visualSniffer.HandleEndParsing();

                // Image corners are converted from page to visual space in place, as FixBounds
                // does for image visual objects.
                for (int i = 0; i < visualSniffer.Images.Count; ++i)
                {
                    for (int n = 0; n < visualSniffer.Images[i].ImageCorners.Length; ++n)
                    {
                        visualSniffer.Images[i].ImageCorners[n] = PdfPageHelper.PageToVisual(visualSniffer.Images[i].ImageCorners[n], page);
                    }
                }

                visualImages = new PdfVisualImageCollection(visualSniffer.Images);
            }

            return visualImages;
        }

        /// <summary>
        /// Extracts content visual elements (texts, images, paths, etc) as a separate page content in the same page position and size.
        /// </summary>
        /// <param name="ocgName">Optional content group name</param>
        /// <returns>A pdf page optional content.</returns>
        public PdfPageOptionalContent ExtractOptionalContentGroup(string ocgName)
        {
            // Stays null when Contents is not an array or when the parser wrote no content for the
            // group.
            PdfPageOptionalContent pageContent = null;

            PdfCosArray contentArray = this.page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;

            if (contentArray != null)
            {
                OcgContentParser ocgParser = new OcgContentParser();

                // GroupName selects which optional content group the parser extracts; Context
                // supplies the page resources it reads.
                ocgParser.GroupName = ocgName;
                ocgParser.Context = this.page.ContentStreamContainer;

                for (int i = 0; i < contentArray.Length; ++i)
                {
                    PdfCosStream stream = contentArray[i] as PdfCosStream;

                    if (stream != null)
                    {
                        long pos = stream.InternalStream.Position;
                        ocgParser.ParseContent(stream.DecodedStream, false, false);
                        stream.InternalStream.Position = pos;
                    }
                }

                ocgParser.HandleEndParsing();

                // An empty result gives null, not an empty page content.
                if (ocgParser.Content.Length > 0)
                {
                    ocgParser.Content.Position = 0;
                    PdfCosStream cs = new PdfCosStream();
                    // The collected content is rewound, Flate-compressed and marked with a
                    // FlateDecode filter so the new stream's data and its declared filter agree.
                    cs.InternalStream = PdfStreamFilters.Compress(ocgParser.Content);
                    cs[PdfNames.Filter] = PdfNames.FlateDecode;

                    // The new page dictionary copies MediaBox, CropBox and Rotate from the source
                    // page so the extracted content sits at the same position and size, and uses
                    // the resources the parser gathered.
                    pageContent = new PdfPageOptionalContent(new PdfCosDictionary { [PdfNames.Contents] = cs, [PdfNames.Resources] = ocgParser.Resources, [PdfNames.MediaBox] = this.page.ContentStreamContainer[PdfNames.MediaBox], [PdfNames.CropBox] = this.page.ContentStreamContainer[PdfNames.CropBox], [PdfNames.Rotate] = this.page.ContentStreamContainer[PdfNames.Rotate] });
                }
            }

            return pageContent;
        }

        /// <summary>
        /// Extracts page content text fragments.
        /// </summary>
        /// <returns>A PDF text fragment collection.</returns>
        public PdfTextFragmentCollection ExtractTextFragments()
        {
            return ExtractTextFragments(new PdfContentExtractionContext());
        }

        /// <summary>
        /// Extracts page content text fragments using extraction context.
        /// </summary>
        /// <param name="context">An extraction context to control what to extract or improve efficiency by re-using encodings resources.</param>
        /// <returns>A PDF text fragment collection.</returns>
        public PdfTextFragmentCollection ExtractTextFragments(PdfContentExtractionContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            return ExtractTextFragments<TextContentParser>(context);
        }

        /// <summary>
        /// Core text extraction shared by ExtractText, ExtractTextLines and SearchText. T is
        /// created with new() but cast to PdfContentParser and TextContentParser, so it must be one
        /// of those types or derive from them. Fragments come back with glyph corners run through
        /// PageToVisual and each fragment adjusted.
        /// </summary>
        private PdfTextFragmentCollection ExtractTextFragments<T>(PdfContentExtractionContext context) where T : new()
        {
            PdfTextFragmentCollection textFragments = new PdfTextFragmentCollection(new List<PdfTextFragment>());

            PdfCosArray contentArray = this.page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;

            if (contentArray != null)
            {
                // Visual-space bounds given by the caller are turned into page-space bounds before
                // parsing, since the parser works in page coordinates.
                if (context.BatchBuildMenu.Options != null && context.BatchBuildMenu.Options.VisualExtractionBounds != null)
                {
                    context.BatchBuildMenu.Options.StandardExtractionBounds = PdfPageHelper.VisualToPageRectangle(context.BatchBuildMenu.Options.VisualExtractionBounds, this.page);
                }

                // A new parser is made for each call, so no parsing state carries over between
                // calls.
                T parser = new T();

                // The context's Resources and Encodings are set to this page's values on each
                // call.
                context.BatchBuildMenu.Resources = this.page.ContentStreamContainer;
                context.BatchBuildMenu.Encodings = this.encodings;

                ((PdfContentParser)((object)parser)).Context = context.BatchBuildMenu;

                // Streams are joined into one buffer with line feeds between them, as in
                // ExtractVisualObjects, so the page is parsed as a single content stream.
                PdfBlockStream compoundStream = new PdfBlockStream();

                for (int i = 0; i < contentArray.Length; ++i)
                {
                    PdfCosStream stream = contentArray[i] as PdfCosStream;

                    if (stream != null)
                    {
                        // Position is saved and restored around the DecodedStream read, as in the
                        // other extractors.
                        long pos = stream.InternalStream.Position;
                        stream.DecodedStream.WriteTo(compoundStream);
                        stream.InternalStream.Position = pos;

                        compoundStream.WriteByte(10);
                    }
                }

                // Rewound so the parser reads from the first byte.
                compoundStream.Position = 0;
                ((PdfContentParser)((object)parser)).ParseContent(compoundStream, true, true);

                // Pruning happens only when bounds were set. Fragments left with zero glyphs are
                // dropped so callers never get empty fragments.
                if (context.BatchBuildMenu.Options != null && context.BatchBuildMenu.Options.VisualExtractionBounds != null)
                {
                    // Walks backwards so RemoveAt does not shift indices that are still to be
                    // checked.
                    for (int i = ((TextContentParser)((object)parser)).Fragments.Count - 1; i >= 0; --i)
                    {
                        if (((TextContentParser)((object)parser)).Fragments[i].Glyphs.Count == 0)
                        {
                            ((TextContentParser)((object)parser)).Fragments.RemoveAt(i);
                        }
                    }
                }

                textFragments = new PdfTextFragmentCollection(((TextContentParser)((object)parser)).Fragments);

                // CropBox is used when present, else MediaBox; its corner values and the page
                // rotation are passed to PageToVisual below.
                PdfStandardRectangle rect = this.page.CropBox;

                if (rect == null)
                {
                    rect = this.page.MediaBox;
                }

                int rotation = this.page.Rotation;

                double minX = rect.LLX;
                double minY = rect.LLY;
                double maxX = rect.URX;
                double maxY = rect.URY;

                for (int i = 0; i < textFragments.Count; ++i)
                {
                    PdfTextFragment command = textFragments[i];

                    for (int n = 0; n < command.Glyphs.Count; ++n)
                    {
                        PdfTextGlyph glyph = command.Glyphs[n];

                        for (int j = 0; j < glyph.GlyphCorners.Length; ++j)
                        {
                            PdfPageHelper.PageToVisual(glyph.GlyphCorners[j], minX, minY, maxX, maxY, rotation);
                        }
                    }

                    // Adjust is called on each fragment after its glyphs have been processed.
                    command.Adjust();
                }
            }

            return textFragments;
        }

        /// <summary>
        /// Extracts all text from page contents
        /// </summary>
        /// <returns></returns>
        public string ExtractText()
        {
            return ExtractText(new PdfContentExtractionContext());
        }

        /// <summary>
        /// Extracts all text from page contents using a context
        /// </summary>
        /// <param name="context">An extraction context to control what to extract or improve efficiency by re-using encodings resources.</param>
        /// <returns></returns>
        public string ExtractText(PdfContentExtractionContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Joins fragment texts into one string, inserting line breaks and spaces from the
            // fragments' geometry.
            StringBuilder text = new StringBuilder();
            // Calls the generic core directly, which skips the public overload's null check;
            // context was already checked above.
            PdfTextFragmentCollection commands = ExtractTextFragments<TextContentParser>(context);

            for (int i = 0; i < commands.Count; ++i)
            {
                if (i > 0)
                {
                    // Starts a new line only when both corner 0 and corner 3 moved vertically by
                    // more than 0.3 times the current font size. With size 12 the threshold is
                    // 3.6, so a 2-unit baseline shift stays on the same line.
                    if (Math.Abs(commands[i - 1].FragmentCorners[0].Y - commands[i].FragmentCorners[0].Y) > commands[i].TransformedFontSize * heightModifier &&
                        Math.Abs(commands[i - 1].FragmentCorners[3].Y - commands[i].FragmentCorners[3].Y) > commands[i].TransformedFontSize * heightModifier)
                    {
                        text.Append("\r\n");
                    }
                    else if (Math.Abs(commands[i].FragmentCorners[0].X - commands[i - 1].FragmentCorners[2].X) > commands[i].TransformedFontSize * spaceModifier)
                    {
                        // A space is added only when the gap exceeds 0.128 times the font size and
                        // the fragment does not already start with a space, so spaces are not
                        // doubled. An empty fragment text also gets the space.
                        if (commands[i].Text.Length == 0 || commands[i].Text[0] != ' ')
                        {
                            text.Append(" ");
                        }
                    }
                }

                text.Append(commands[i].Text);
            }

            return text.ToString();
        }

        /// <summary>
        /// Extracts page text lines.
        /// </summary>
        /// <returns>A PDF text line collection.</returns>
        public PdfTextLineCollection ExtractTextLines()
        {
            return ExtractTextLines(new PdfContentExtractionContext());
        }

        /// <summary>
        /// Extracts page text lines using a context
        /// </summary>
        /// <param name="context">An extraction context to control what to extract or improve efficiency by re-using encodings resources.</param>
        /// <returns></returns>
        public PdfTextLineCollection ExtractTextLines(PdfContentExtractionContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Lines collects finished lines; textFragments holds the fragments of the line being
            // built.
            List<PdfTextLine> lines = new List<PdfTextLine>();

            List<PdfTextFragment> textFragments = new List<PdfTextFragment>();

            PdfTextFragmentCollection commands = ExtractTextFragments<TextContentParser>(context);

            for (int i = 0; i < commands.Count; ++i)
            {
                if (i > 0)
                {
                    // The two nested checks together match ExtractText's rule: a new line starts
                    // only when both corner 0 and corner 3 Y values differ by more than
                    // heightModifier times the font size.
                    if (Math.Abs(commands[i - 1].FragmentCorners[0].Y - commands[i].FragmentCorners[0].Y) > commands[i].TransformedFontSize * heightModifier)
                    {
                        if (Math.Abs(commands[i - 1].FragmentCorners[3].Y - commands[i].FragmentCorners[3].Y) > commands[i].TransformedFontSize * heightModifier)
                        {
                            PdfTextLine line = new PdfTextLine();
                            line.TextFragments = new PdfTextFragmentCollection(textFragments);
                            line.Parse(this.spaceModifier);
                            lines.Add(line);
                            // The finished line is closed and a new list is started; the current
                            // fragment is then added to the new line.
                            textFragments = new List<PdfTextFragment>();
                        }
                    }
                }

                textFragments.Add(commands[i]);
            }

            // The last line is never closed inside the loop, so it is flushed here. With no
            // fragments nothing is added and the collection is empty.
            if (textFragments.Count > 0)
            {
                PdfTextLine line = new PdfTextLine();
                line.TextFragments = new PdfTextFragmentCollection(textFragments);
                line.Parse(this.spaceModifier);
                lines.Add(line);
            }

            return new PdfTextLineCollection(lines);
        }

        /// <summary>
        /// Extracts page text words.
        /// </summary>
        /// <returns>A PDF text word collection.</returns>
        public PdfTextWordCollection ExtractWords()
        {
            return ExtractWords(new PdfContentExtractionContext());
        }

        /// <summary>
        /// Extracts page text words using a context.
        /// </summary>
        /// <param name="context">An extraction context to control what to extract or improve efficiency by re-using encodings resources.</param>
        /// <returns></returns>
        public PdfTextWordCollection ExtractWords(PdfContentExtractionContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // TextExtractionOptions is cleared for the duration of the search and restored right
            // after, and the bounds filter below is then applied to whole words.
            PdfTextExtractionOptions tempOptions = context.TextExtractionOptions;
            context.TextExtractionOptions = null;
            // The pattern matches runs of non-whitespace that start and end at word boundaries;
            // each regex match becomes one word with its text fragments.
            PdfTextSearchResultCollection searchResults = this.SearchText(@"(\b[^\s]+\b)", PdfTextSearchOptions.RegExSearch, context);
            // Restored before the filter below so the caller's options are both used and left in
            // place.
            context.TextExtractionOptions = tempOptions;

            List<PdfTextWord> words = new List<PdfTextWord>();

            for (int i = 0; i < searchResults.Count; ++i)
            {
                PdfTextWord word = new PdfTextWord(searchResults[i].Text);
                word.TextFragments = searchResults[i].TextFragments;
                words.Add(word);
            }

            // Without options or bounds, every word found is returned.
            if (context.TextExtractionOptions != null)
            {
                if (context.TextExtractionOptions.VisualExtractionBounds != null)
                {
                    PdfVisualRectangle bounds = context.TextExtractionOptions.VisualExtractionBounds;
                    int d = 0;

                    // Walks backwards so RemoveAt keeps the remaining indices valid.
                    for (int i = words.Count - 1; i >= 0; --i)
                    {
                        d = 0;

                        for (int j = 0; j < words[i].WordCorners.Length; ++j)
                        {
                            // Counts corners of the word box that fall inside the bounds; with
                            // partial matches allowed the count stops at the first hit.
                            if (bounds.IsPointInRectangle(words[i].WordCorners[j]))
                            {
                                ++d;
                                if (context.TextExtractionOptions.IncludePartialMatches)
                                {
                                    break;
                                }
                            }
                        }

                        // A partial match keeps the word as soon as any corner is inside.
                        if (d > 0 && context.TextExtractionOptions.IncludePartialMatches)
                        {
                            continue;
                        }

                        // Otherwise all four corners must be inside; a word with three corners
                        // inside is removed.
                        if (d != 4)
                        {
                            words.RemoveAt(i);
                        }
                    }
                }
            }

            return new PdfTextWordCollection(words);
        }

        /// <summary>
        /// Extracts current content stream operators (base 72 dpi coordinate system)
        /// </summary>
        /// <returns></returns>
        public PdfContentStreamOperatorCollection ExtractContentStreamOperators()
        {
            // PdfPageTransformer.ApplyTransform fills the set from this page, and the set's
            // AttachStub is returned as the operator collection.
            ViewSet operators = new ViewSet();

            PdfPageTransformer updator = new PdfPageTransformer(this.page);
            updator.ApplyTransform(operators);

            return operators.AttachStub;
        }

        /// <summary>
        /// Searches for a text in page contents. Search is case insensitive.
        /// </summary>
        /// <param name="text">Text to search.</param>
        /// <returns></returns>
        public PdfTextSearchResultCollection SearchText(string text)
        {
            // Defaults to a case-insensitive plain-text search.
            return SearchText(text, PdfTextSearchOptions.CaseInsensitiveSearch);
        }

        /// <summary>
        /// Text search options.
        /// </summary>
        /// <param name="text">Text to search. If option regular expression used, the text must be valid .NET regular expression.</param>
        /// <param name="searchOptions">Search options.</param>
        /// <returns></returns>
        public PdfTextSearchResultCollection SearchText(string text, PdfTextSearchOptions searchOptions)
        {
            return SearchText(text, searchOptions, new PdfContentExtractionContext());
        }

        /// <summary>
        /// Text search using a context.
        /// </summary>
        /// <param name="text">Text to search. If option regular expression used, the text must be valid .NET regular expression.</param>
        /// <param name="searchOptions">Search options.</param>
        /// <param name="context">An extraction context to control what to extract or improve efficiency by re-using encodings resources.</param>
        /// <returns></returns>
        public PdfTextSearchResultCollection SearchText(string text, PdfTextSearchOptions searchOptions, PdfContentExtractionContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Builds page text as ExtractText does, records where each fragment's text starts in
            // it, finds matches with JoinProcess, then maps each match back to glyph ranges of
            // fragments.
            List<PdfTextSearchResult> results = new List<PdfTextSearchResult>();
            StringBuilder content = new StringBuilder();

            PdfTextFragmentCollection commands = this.ExtractTextFragments(context);

            // One extra slot holds a sentinel after the last fragment so the scan that locates a
            // match's fragment always stops.
            int[] cmdTextStart = new int[commands.Count + 1];
            int k = 0;
            for (k = 0; k < commands.Count; ++k)
            {
                if (k > 0)
                {
                    // Where ExtractText inserts a line break, the search text gets a single space
                    // instead, so a phrase can match across lines. The IgnoreNewLineSpace flag
                    // drops that space.
                    if (Math.Abs(commands[k - 1].FragmentCorners[0].Y - commands[k].FragmentCorners[0].Y) > commands[k].TransformedFontSize * heightModifier &&
                        Math.Abs(commands[k - 1].FragmentCorners[3].Y - commands[k].FragmentCorners[3].Y) > commands[k].TransformedFontSize * heightModifier)
                    {
                        if ((searchOptions & PdfTextSearchOptions.IgnoreNewLineSpace) == 0)
                        {
                            content.Append(" ");
                        }
                    }
                    else if (Math.Abs(commands[k].FragmentCorners[0].X - commands[k - 1].FragmentCorners[2].X) > commands[k].TransformedFontSize * spaceModifier)
                    {
                        if (commands[k].Text.Length == 0 || commands[k].Text[0] != ' ')
                        {
                            content.Append(" ");
                        }
                    }
                }

                // Start offset of each fragment's text in pageText. For fragments "Hello" and
                // "World" with a space inserted between them, the offsets are 0 and 6.
                cmdTextStart[k] = content.Length;
                content.Append(commands[k].Text);
            }

            // The sentinel is larger than any match start, so the scan at the match loop ends on
            // the last real fragment at the latest.
            cmdTextStart[k] = 999999999;

            string pageText = content.ToString();

            List<string> words = new List<string>();
            List<int> wordsStart = new List<int>();

            // Fills words with each match's text and wordsStart with its offset in pageText; the
            // two lists stay index-aligned.
            JoinProcess(pageText, text, searchOptions, words, wordsStart);

            int start = 0;
            string tmp;
            string tmpLower;
            for (int i = 0; i < words.Count; ++i)
            {
                // The text parameter is reassigned to the match text. In a case-insensitive plain
                // search this is the lowercased search string, so the result text is lowercase.
                start = wordsStart[i];
                text = words[i];
                tmp = text;
                // tmp and tmpLower hold the match text; tmpLower is the string each glyph's text
                // is looked up in.
                tmpLower = tmp.ToLower();

                // Advances k to the first fragment starting after the match, so k - 1 is the
                // fragment holding the match start. With offsets 0 and 6 and a match at 7, k stops
                // at 2 and the fragment is 1.
                for (k = 0; start >= cmdTextStart[k]; ++k)
                {
                }

                // cmdStart is the match offset inside that fragment's text.
                int cmdIndex = k - 1;
                int cmdStart = start - cmdTextStart[cmdIndex];
                int cmdEpIndex = 0;

                // When a glyph carries more than one character, a text offset is not a glyph
                // index. Glyph texts are summed until their length reaches cmdStart: for glyphs
                // "ff", "i", "x" and cmdStart 2, the loop stops at glyph index 1.
                if (commands[cmdIndex].Glyphs.Count != commands[cmdIndex].Text.Length && cmdStart > 0)
                {
                    string str = "";
                    PdfTextGlyphCollection glps = commands[cmdIndex].Glyphs;
                    cmdEpIndex = 0;

                    while (cmdEpIndex < glps.Count)
                    {
                        if (cmdStart <= str.Length)
                        {
                            break;
                        }

                        str += glps[cmdEpIndex].Text;
                        cmdEpIndex++;
                    }
                }
                else
                {
                    // One character per glyph, or a match at offset 0, lets the text offset serve
                    // directly as the glyph index.
                    cmdEpIndex = cmdStart;
                }

                // First glyph of the slice taken from the current fragment.
                int cmdStartTemp = cmdEpIndex;

                int subStart = 0;
                List<PdfTextFragment> cmds = new List<PdfTextFragment>();
                string phl;
                int phln;
                PdfTextFragment thisCmd;

                // Steps through glyphs, consuming matching characters of the match text, until the
                // whole match is covered or the glyphs run out.
                while (subStart < text.Length && cmdEpIndex < commands[cmdIndex].Glyphs.Count)
                {
                    phl = commands[cmdIndex].Glyphs[cmdEpIndex].Text.ToLower();
                    // Each glyph's text is looked up in the match text from the current position
                    // onward, ignoring case.
                    phln = tmpLower.IndexOf(phl, subStart, StringComparison.OrdinalIgnoreCase);

                    if (phln == -1)
                    {
                        // If the full glyph text is not found, trailing characters are trimmed
                        // until it is found or one character is left. This lets a multi-character
                        // glyph that only partly overlaps the end of the match count.
                        while (phln == -1 && phl.Length > 1)
                        {
                            phl = phl.Substring(0, phl.Length - 1);
                            phln = tmpLower.IndexOf(phl, subStart, StringComparison.OrdinalIgnoreCase);
                        }
                    }

                    // Moves past the consumed characters in the match text and on to the next
                    // glyph.
                    subStart = phln + phl.Length;
                    ++cmdEpIndex;

                    // When the fragment's glyphs run out, the slice so far is stored and matching
                    // continues at the first glyph of the next fragment, so a match spanning
                    // fragments yields one slice per fragment.
                    if (cmdEpIndex >= commands[cmdIndex].Glyphs.Count)
                    {
                        thisCmd = commands[cmdIndex].GetFragment(cmdStartTemp, cmdEpIndex - cmdStartTemp);
                        cmds.Add(thisCmd);
                        ++cmdIndex;
                        cmdStartTemp = 0;
                        cmdEpIndex = 0;
                    }
                }

                // Adds the slice from the last fragment reached if it covers any glyphs.
                if (cmdStartTemp != cmdEpIndex)
                {
                    thisCmd = commands[cmdIndex].GetFragment(cmdStartTemp, cmdEpIndex - cmdStartTemp);
                    cmds.Add(thisCmd);
                }

                // If no glyph slice was gathered, the whole fragment is used so each result has at
                // least one fragment.
                if (cmds.Count == 0)
                {
                    cmds.Add(commands[cmdIndex]);
                }

                // The result carries the match text and the fragment slices that cover it.
                PdfTextSearchResult result = new PdfTextSearchResult(text);
                result.TextFragments = new PdfTextFragmentCollection(cmds);
                results.Add(result);
            }

            return new PdfTextSearchResultCollection(results);
        }

        /// <summary>
        /// Finds matches of prStr in devSymbol and appends each match's text to connectSession and
        /// its start offset to providerValue, keeping the two lists aligned.
        /// </summary>
        private void JoinProcess(string devSymbol, string prStr, PdfTextSearchOptions generator, List<string> connectSession, List<int> providerValue)
        {
            // In regex mode the pattern is used as given with no options, so the case and
            // whole-word flags have no effect; each regex match adds its value and index.
            if ((generator & PdfTextSearchOptions.RegExSearch) == PdfTextSearchOptions.RegExSearch)
            {
                Regex regex = new Regex(prStr, RegexOptions.None);
                MatchCollection matches = regex.Matches(devSymbol);

                for (int i = 0; i < matches.Count; ++i)
                {
                    connectSession.Add(matches[i].Value);
                    providerValue.Add(matches[i].Index);
                }

                return;
            }

            // Unless CaseSensitiveSearch is set, both strings are lowercased, so the text added
            // for a match is the lowercased search string.
            if ((generator & PdfTextSearchOptions.CaseSensitiveSearch) == 0)
            {
                devSymbol = devSymbol.ToLower();
                prStr = prStr.ToLower();
            }

            // An empty search string returns no matches. Without this check, IndexOf would keep
            // finding the same position and the loop would never end.
            if (prStr == "")
            {
                return;
            }

            // Matches do not overlap, because each next search starts after the previous match;
            // searching "aaaa" for "aa" finds offsets 0 and 2.
            int start = devSymbol.IndexOf(prStr);
            bool wholeWordMatch = true;

            while (start != -1)
            {
                wholeWordMatch = true;
                // In whole-word mode, a match is kept only when the characters just before and
                // just after it, if any, are not letters or digits. "cat" is kept in "a cat." but
                // not in "concat".
                if ((generator & PdfTextSearchOptions.WholeWordSearch) == PdfTextSearchOptions.WholeWordSearch)
                {
                    //check pre
                    if (start > 0)
                    {
                        wholeWordMatch = wholeWordMatch && !char.IsLetterOrDigit(devSymbol[start - 1]);
                    }

                    //check post
                    if (start + prStr.Length < devSymbol.Length)
                    {
                        wholeWordMatch = wholeWordMatch && !char.IsLetterOrDigit(devSymbol[start + prStr.Length]);
                    }
                }

                if (wholeWordMatch)
                {
                    connectSession.Add(prStr);
                    providerValue.Add(start);
                }

                // Moves past this match even when it was rejected as not a whole word.
                start = devSymbol.IndexOf(prStr, start + prStr.Length);
            }
        }
    }
}
