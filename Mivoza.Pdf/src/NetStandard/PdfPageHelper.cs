/*
 * Maps coordinates between PDF page space and a visual space whose origin is the top-left of the
 * visible box, after the page's /Rotate is applied. Rectangles are converted through their two
 * corners. The visible box is the CropBox, or the MediaBox when no CropBox is set. The file also
 * prepares font resources before writing: it attaches ToUnicode maps, embeds subset font programs,
 * and recurses through form XObject resources. It merges two resource dictionaries and resolves
 * page attributes inherited along the /Parent chain.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts.Otf;
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard
{
    internal class PdfPageHelper
    {
        internal static Mivoza.Pdf.Graphics.PdfPoint PageToVisual(PdfPoint point, PdfPage page)
        {
            Mivoza.Pdf.Graphics.PdfStandardRectangle box = page.CropBox;

            if (box == null)
            {
                box = page.MediaBox;
            }

            // The point is copied because the overload below overwrites the point it is given.
            Mivoza.Pdf.Graphics.PdfPoint result = new Mivoza.Pdf.Graphics.PdfPoint(point.X, point.Y);

            PdfPageHelper.PageToVisual(result, box.LLX, box.LLY, box.URX, box.URY, page.Rotation);

            return result;
        }

        internal static void PageToVisual(Mivoza.Pdf.Graphics.PdfPoint point, double llx, double lly, double urx, double ury, int rotation)
        {
            double x = 0;
            double y = 0;

            switch (rotation)
            {
                // Rotation 0: with box 0,0,612,792, page point (100,700) becomes visual (100,92),
                // since y is measured down from ury.
                case 0:
                    x = point.X - llx;
                    y = ury - point.Y;

                    break;

                // Rotation 90 swaps the axes: page point (100,700) in a box whose lower-left
                // corner is 0,0 becomes (700,100).
                case 90:
                case -270:
                    x = point.Y - lly;
                    y = point.X - llx;

                    break;

                case 180:
                case -180:
                    x = urx - point.X;
                    y = point.Y - lly;

                    break;

                case -90:
                case 270:
                    x = ury - point.Y;
                    y = urx - point.X;

                    break;
            }

            point.X = x;
            point.Y = y;
        }

        internal static Mivoza.Pdf.Graphics.PdfPoint VisualToPage(PdfPoint point, PdfPage page)
        {
            Mivoza.Pdf.Graphics.PdfStandardRectangle box = page.CropBox;

            if (box == null)
            {
                box = page.MediaBox;
            }

            double llx = box.LLX;
            double lly = box.LLY;
            double urx = box.URX;
            double ury = box.URY;
            int rotation = page.Rotation;

            return PdfPageHelper.VisualToPage(point, llx, lly, urx, ury, rotation);
        }

        /// <summary>
        /// Each case undoes the matching case of PageToVisual, so visual (100,92) with rotation 0
        /// in box 0,0,612,792 maps back to (100,700). The input point is left untouched and a new
        /// point is returned.
        /// </summary>
        internal static Mivoza.Pdf.Graphics.PdfPoint VisualToPage(PdfPoint point, double llx, double lly, double urx, double ury, int rotation)
        {
            double x = 0;
            double y = 0;

            switch (rotation)
            {
                case 0:
                    x = llx + point.X;
                    y = ury - point.Y;

                    break;

                case 90:
                case -270:
                    x = llx + point.Y;
                    y = lly + point.X;

                    break;

                case 180:
                case -180:
                    x = urx - point.X;
                    y = lly + point.Y;

                    break;

                case -90:
                case 270:
                    x = urx - point.Y;
                    y = ury - point.X;

                    break;
            }

            var result = new PdfPoint(x, y);

            return result;
        }

        internal static Mivoza.Pdf.Graphics.PdfVisualRectangle PageToVisualRectangle(PdfStandardRectangle rectangle, PdfPage page)
        {
            // Both corners are converted separately, and then min and abs put the result in order,
            // because rotation can change which corner ends up at the visual top-left.
            var lowerLeft = PdfPageHelper.PageToVisual(rectangle.LL, page);
            var upperRight = PdfPageHelper.PageToVisual(rectangle.UR, page);

            double left = Math.Min(lowerLeft.X, upperRight.X);
            double top = Math.Min(lowerLeft.Y, upperRight.Y);
            double width = Math.Abs(upperRight.X - lowerLeft.X);
            double height = Math.Abs(upperRight.Y - lowerLeft.Y);

            // Example: rotation 0 with a rectangle equal to the box 0,0,612,792 gives left 0, top
            // 0, width 612 and height 792.
            var result = new PdfVisualRectangle(left, top, width, height);

            return result;
        }

        internal static Mivoza.Pdf.Graphics.PdfStandardRectangle VisualToPageRectangle(PdfVisualRectangle rectangle, PdfPage page)
        {
            // The corners are passed on as converted, without being put in order; at rotation 0 a
            // visual rectangle 0,0,612,792 gives corners (0,792) and (612,0).
            var topLeft = PdfPageHelper.VisualToPage(new Mivoza.Pdf.Graphics.PdfPoint(rectangle.Left, rectangle.Top), page);
            var bottomRight = PdfPageHelper.VisualToPage(new Mivoza.Pdf.Graphics.PdfPoint(rectangle.Left + rectangle.Width, rectangle.Top + rectangle.Height), page);

            var result = new Mivoza.Pdf.Graphics.PdfStandardRectangle(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);

            return result;
        }

        internal static void WriteEmbeddedFonts(PdfCosDictionary resources, Dictionary<PdfCosDictionary, PdfCosDictionary> visited)
        {
            // The visited map stops repeated processing when several forms share a resources
            // dictionary or when they refer to one another.
            if (visited.ContainsKey(resources))
            {
                return;
            }

            // The dictionary is marked before recursion, so a form that leads back here returns at
            // once.
            visited[resources] = resources;

            var fonts = resources[Mivoza.Pdf.Core.PdfNames.Font] as PdfCosDictionary;

            if (fonts != null)
            {
                foreach (string key in fonts.Keys)
                {
                    var fontName = Mivoza.Pdf.Core.PdfNames.GetMatchingName(key);
                    var fontDictionary = fonts[fontName] as PdfCosDictionary;

                    if (fontDictionary != null)
                    {
                        // Only fonts that carry a parsed-font holder under the library's private
                        // key are handled; the holder is cleared at the end, so a later pass over
                        // the same font skips it.
                        var layout = fontDictionary[PdfLibraryNames.TrueTypeParser] as PdfCosNullHolder;

                        if (layout != null)
                        {
                            var otfFont = layout.Value as OtfFont;

                            // Only fonts with /Identity-H encoding get a /ToUnicode stream built
                            // from the parsed font.
                            if (fontDictionary.GetKeyValueAsString("/Encoding", "") == "/Identity-H")
                            {
                                fontDictionary["/ToUnicode"] = otfFont.BuildToUnicodeStream();
                            }

                            if (otfFont.IsSubset)
                            {
                                // The empty cidSet is passed to CreateSubset, and its length
                                // decides later whether a /CIDSet entry is written.
                                Mivoza.Pdf.Core.PdfBlockStream cidSet = new Mivoza.Pdf.Core.PdfBlockStream();

                                Mivoza.Pdf.Core.PdfBlockStream fontData = otfFont.CreateSubset(cidSet);
                                bool keepSubsetName = otfFont.AllowGrowth;
                                string baseFont = fontDictionary.GetKeyValueAsString("/BaseFont", "");

                                // Substring(8) keeps what follows a leading slash, six characters
                                // and a plus sign, so "/ABCDEF+Arial" becomes "/Arial"; when
                                // AllowGrowth is set, the name is kept as it is.
                                if (!keepSubsetName && baseFont.IndexOf("+") != -1)
                                {
                                    baseFont = "/" + baseFont.Substring(8);
                                    fontDictionary[Mivoza.Pdf.Core.PdfNames.BaseFont] = new Mivoza.Pdf.Core.Cos.PdfCosName(baseFont);
                                }
                                ;

                                var descriptor = fontDictionary[Mivoza.Pdf.Core.PdfNames.FontDescriptor] as PdfCosDictionary;

                                if (descriptor == null)
                                {
                                    // Composite fonts keep their descriptor on the first
                                    // descendant font.
                                    var descendants = fontDictionary[Mivoza.Pdf.Core.PdfNames.DescendantFonts] as PdfCosArray;

                                    if (descendants != null)
                                    {
                                        var descendantFont = descendants[0] as PdfCosDictionary;

                                        if (descendantFont != null)
                                        {
                                            descriptor = descendantFont[Mivoza.Pdf.Core.PdfNames.FontDescriptor] as PdfCosDictionary;
                                        }
                                    }
                                }

                                if (descriptor != null)
                                {
                                    // /FontName is set to the same value as /BaseFont, which may
                                    // be the shortened name from above.
                                    descriptor[Mivoza.Pdf.Core.PdfNames.FontName] = new Mivoza.Pdf.Core.Cos.PdfCosName(baseFont);

                                    PdfCosStream fontFile = new PdfCosStream();

                                    // The font stream holds compressed bytes, while /Length1
                                    // records the uncompressed length of the subset.
                                    fontFile.InternalStream = PdfStreamFilters.Compress(fontData);
                                    fontFile[Mivoza.Pdf.Core.PdfNames.Filter] = Mivoza.Pdf.Core.PdfNames.FlateDecode;
                                    fontFile[Mivoza.Pdf.Core.PdfNames.Length1] = new Mivoza.Pdf.Core.Cos.PdfCosNumber(fontData.Length);
                                    descriptor[Mivoza.Pdf.Core.PdfNames.FontFile2] = fontFile;

                                    // An empty CID set gets no /CIDSet entry.
                                    if (cidSet.Length > 0)
                                    {
                                        PdfCosStream cidSetStream = new PdfCosStream();

                                        cidSetStream.InternalStream = PdfStreamFilters.Compress(cidSet);
                                        cidSetStream[Mivoza.Pdf.Core.PdfNames.Filter] = Mivoza.Pdf.Core.PdfNames.FlateDecode;

                                        descriptor[Mivoza.Pdf.Core.PdfNames.CIDSet] = cidSetStream;
                                    }
                                }
                                ;

                                // This runs even when no descriptor was found, in which case no
                                // font file is attached.
                                fontDictionary[PdfLibraryNames.TrueTypeParser] = null;
                            }
                        }
                    }
                }
            }
            ;

            PdfCosDictionary xObjects = resources[Mivoza.Pdf.Core.PdfNames.XObject] as PdfCosDictionary;

            if (xObjects != null)
            {
                string[] keys = xObjects.Keys;

                Mivoza.Pdf.Core.Cos.PdfCosName xObjectName = null;

                for (int i = 0; i < keys.Length; i++)
                {
                    xObjectName = Mivoza.Pdf.Core.PdfNames.GetMatchingName(keys[i]);

                    PdfCosDictionary xObject = xObjects[xObjectName] as PdfCosDictionary;

                    if (xObject != null)
                    {
                        // Only form XObjects have their own resources searched; images and other
                        // subtypes are skipped.
                        if (xObject.GetKeyValueAsString("/Subtype", "") == "/Form")
                        {
                            var formResources = xObject[Mivoza.Pdf.Core.PdfNames.Resources] as PdfCosDictionary;

                            if (formResources != null)
                            {
                                PdfPageHelper.WriteEmbeddedFonts(formResources, visited);
                            }
                        }
                    }
                }
            }
            ;
        }

        /// <summary>
        /// Builds a new dictionary from seven resource categories. The first dictionary is copied
        /// before the second, so an entry name present in both ends up with the second's value.
        /// /ProcSet is always replaced by the same four names, and other top-level keys are not
        /// carried over.
        /// </summary>
        internal static PdfCosDictionary MergeResources(PdfCosDictionary first, PdfCosDictionary second)
        {
            Mivoza.Pdf.Core.Cos.PdfCosDictionary merged = new PdfCosDictionary();

            PdfPageHelper.MergeResources("/Font", merged, first);
            PdfPageHelper.MergeResources("/XObject", merged, first);
            PdfPageHelper.MergeResources("/ExtGState", merged, first);
            PdfPageHelper.MergeResources("/Shading", merged, first);
            PdfPageHelper.MergeResources("/Pattern", merged, first);
            PdfPageHelper.MergeResources("/Properties", merged, first);
            PdfPageHelper.MergeResources("/ColorSpace", merged, first);

            PdfPageHelper.MergeResources("/Font", merged, second);
            PdfPageHelper.MergeResources("/XObject", merged, second);
            PdfPageHelper.MergeResources("/ExtGState", merged, second);
            PdfPageHelper.MergeResources("/Shading", merged, second);
            PdfPageHelper.MergeResources("/Pattern", merged, second);
            PdfPageHelper.MergeResources("/Properties", merged, second);
            PdfPageHelper.MergeResources("/ColorSpace", merged, second);

            Mivoza.Pdf.Core.Cos.PdfCosArray procSet = new PdfCosArray();

            procSet.Add(new Mivoza.Pdf.Core.Cos.PdfCosName("/Pdf"));
            procSet.Add(new Mivoza.Pdf.Core.Cos.PdfCosName("/Text"));
            procSet.Add(new Mivoza.Pdf.Core.Cos.PdfCosName("/ImageB"));
            procSet.Add(new Mivoza.Pdf.Core.Cos.PdfCosName("/ImageC"));

            merged["/ProcSet"] = procSet;

            return merged;
        }

        private static void MergeResources(string key, PdfCosDictionary target, PdfCosDictionary source)
        {
            // A null source, or a source lacking the category, adds nothing to the target.
            if (source == null || source[key] == null)
            {
                return;
            }

            Mivoza.Pdf.Core.Cos.PdfCosName name = Mivoza.Pdf.Core.PdfNames.GetMatchingName(key);
            Mivoza.Pdf.Core.Cos.PdfCosDictionary targetEntries = target[name] as PdfCosDictionary;

            // The category dictionary is created in the target on first use; a source value that
            // is not a dictionary still leaves this empty dictionary behind.
            if (targetEntries == null)
            {
                targetEntries = new PdfCosDictionary();

                target[key] = targetEntries;
            }

            source = source[name] as PdfCosDictionary;

            if (source != null)
            {
                foreach (string entryKey in source.Keys)
                {
                    targetEntries[entryKey] = source[entryKey];
                }
            }
        }

        /// <summary>
        /// Returns the key from the dictionary itself, or otherwise from the nearest ancestor
        /// reached through /Parent that has it, or null. A node whose /Parent points to itself ends
        /// the walk with null.
        /// </summary>
        internal static Mivoza.Pdf.Core.Cos.PdfCosObject GetInheritedAttribute(PdfCosDictionary dictionary, Mivoza.Pdf.Core.Cos.PdfCosName key)
        {
            var value = dictionary[key];

            if (value == null)
            {
                var parent = dictionary[Mivoza.Pdf.Core.PdfNames.Parent] as PdfCosDictionary;

                while (parent != null)
                {
                    value = parent[key];

                    if (value != null)
                    {
                        break;
                    }

                    var grandParent = parent[Mivoza.Pdf.Core.PdfNames.Parent] as PdfCosDictionary;

                    if (grandParent == parent)
                    {
                        value = null;

                        break;
                    }

                    parent = grandParent;
                }
                ;
            }
            ;

            return value;
        }

        internal static PdfCosArray GetVisibleBox(PdfCosDictionary page)
        {
            // An inherited /CropBox is preferred, then an inherited /MediaBox; the result is null
            // if neither is present or neither is an array.
            var box = PdfPageHelper.GetInheritedAttribute(page, Mivoza.Pdf.Core.PdfNames.CropBox) as PdfCosArray;

            if (box == null)
            {
                box = PdfPageHelper.GetInheritedAttribute(page, Mivoza.Pdf.Core.PdfNames.MediaBox) as PdfCosArray;
            }

            return box;
        }
    }
}
