/*
 * Stamps a Bates number on every page of a document, reads the last one back from a page, and
 * removes them again. Each number is drawn inside a marked-content block whose property list has
 * Subtype /BatesN and carries the text in /Contents. The page's PieceInfo also gets an entry whose
 * /Private value is /BatesN. ReadBatesNumber parses the page content with BatesNumberParser in
 * collect mode. RemoveBatesNumber runs the same parser in remove mode to rewrite the content
 * streams, then deletes every PieceInfo entry that carries the /BatesN marker, both on the page
 * and in its form XObjects.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Allows to add/remove bates number from PDF document.
    /// </summary>
    public class PdfBatesNumber
    {
        #region Construct
        /// <summary>
        /// Every member is static, and this constructor is internal, so code outside the assembly
        /// cannot create instances.
        /// </summary>
        internal PdfBatesNumber()
        {
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Write bates number to PDF document.
        /// </summary>
        /// <param name="document">The PDF document.</param>
        /// <param name="batesNumberProvider">The bates number provider.</param>
        /// <param name="batesNumberAppearance">The bates number appearance.</param>
        public static void WriteBatesNumber(PdfFixedDocument document, PdfBatesNumberProvider batesNumberProvider, PdfBatesNumberAppearance batesNumberAppearance)
        {
            #region Argument checks
            // All three arguments are checked before any page is touched, so a null argument
            // throws ArgumentNullException without writing anything.
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }

            if (batesNumberProvider == null)
            {
                throw new ArgumentNullException("batesNumberProvider");
            }

            if (batesNumberAppearance == null)
            {
                throw new ArgumentNullException("batesNumberAppearance");
            }
            #endregion

            // One property dictionary is reused for every page. Type and Subtype are set once
            // here, and Subtype /BatesN is the value BatesNumberParser matches when it collects or
            // removes numbers.
            PdfCosDictionary properties = new PdfCosDictionary();
            properties[PdfNames.Type] = PdfNames.Pagination;
            properties[PdfNames.Subtype] = PdfNames.BatesN;
            // UpdateActivator is called once, even for a document with zero pages, and its string
            // is stored as /DocSettings on every page.
            string settings = batesNumberProvider.UpdateActivator();
            for (int pageIndex = 0; pageIndex < document.Pages.Count; pageIndex++)
            {
                // DisposeSymbol receives the zero-based page index, and its result is used both as
                // the drawn text and as the /Contents value.
                string batesNumber = batesNumberProvider.DisposeSymbol(pageIndex);
                // Fresh appearance and layout options are built for each page from the shared
                // appearance; a null pen is passed, so only the font and brush are given.
                PdfStringAppearanceOptions appearance = new PdfStringAppearanceOptions(batesNumberAppearance.Font, (PdfPen)null, batesNumberAppearance.Brush);
                PdfStringLayoutOptions layout = new PdfStringLayoutOptions();
                layout.X = batesNumberAppearance.Location.X;
                layout.Y = batesNumberAppearance.Location.Y;
                layout.HorizontalAlign = batesNumberAppearance.HorizontalAlign;
                layout.VerticalAlign = batesNumberAppearance.VerticalAlign;
                // /Contents is overwritten before each BeginMarkedContent, so each page's property
                // list carries that page's number. ReadBatesNumber returns this value, not the
                // drawn text.
                properties[PdfNames.Contents] = new PdfCosString(batesNumber);
                // The begin/end pair around DrawString forms the block that RemoveMarkedContent
                // drops as one unit, together with everything nested inside it.
                document.Pages[pageIndex].Graphics.BeginMarkedContent("/Artifact", properties);
                document.Pages[pageIndex].Graphics.DrawString(batesNumber, appearance, layout);
                document.Pages[pageIndex].Graphics.EndMarkedContent();
                // A PieceInfo entry that is missing, or is not a dictionary, is replaced by a new
                // empty dictionary attached to the page.
                PdfCosDictionary pieceInfo = (document.Pages[pageIndex].CosDictionary[PdfNames.PieceInfo] as PdfCosDictionary);
                if (pieceInfo == null)
                {
                    pieceInfo = new PdfCosDictionary();
                    document.Pages[pageIndex].CosDictionary[PdfNames.PieceInfo] = pieceInfo;
                }

                PdfCosDictionary applicationData = new PdfCosDictionary();
                // The entry uses a fixed key, so writing again replaces this library's earlier
                // entry on the page, while entries under other keys stay as they are.
                pieceInfo["/MIVOZA.PDF:BatesNumber"] = applicationData;
                // The timestamp is the local time at which each page is processed.
                applicationData["/LastModified"] = new PdfCosString(PdfTokenConverter.FormatDate(DateTime.Now));
                // RemovePieceInfo finds entries by this /Private value, whatever key they are
                // stored under.
                applicationData["/Private"] = new PdfCosName("/BatesN");
                applicationData["/DocSettings"] = new PdfCosString(settings);
            }
        }

        /// <summary>
        /// Reads bates number of PDF page.
        /// </summary>
        /// <param name="page">The PDF page.</param>
        /// <returns>PDF page bates NumberS.</returns>
        public static string ReadBatesNumber(PdfPage page)
        {
            // An empty string is returned when no Bates number is found.
            string batesNumber = "";
            // Only a /Contents array is parsed. If /Contents is a single stream or is missing, the
            // method returns an empty string.
            PdfCosArray contents = (page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray);
            if (contents != null)
            {
                // One parser in collect mode spans all streams of the array, so results from every
                // stream build up in one list. The container is the context, so XObject names are
                // looked up against it.
                BatesNumberParser parser = new BatesNumberParser();
                parser.Context = page.ContentStreamContainer;
                for (int index = 0; index < contents.Length; index++)
                {
                    PdfCosStream contentStream = (contents[index] as PdfCosStream);
                    if (contentStream != null)
                    {
                        // The internal stream's position is saved and restored around parsing, so
                        // later reads of the stream start where they did before.
                        long position = contentStream.InternalStream.Position;
                        parser.ParseContent(contentStream.DecodedStream, false, false);
                        contentStream.InternalStream.Position = position;
                    }
                }
                // HandleEndParsing is called once, after every stream in the array has been
                // parsed.
                parser.HandleEndParsing();
                if (parser.BatesNumbers.Count > 0)
                {
                    // The last number found wins. For example, if a page stream yields "A1" and a
                    // form XObject drawn after it yields "A2", "A2" is returned.
                    batesNumber = parser.BatesNumbers[parser.BatesNumbers.Count - 1];
                }
            }
            return batesNumber;
        }

        /// <summary>
        /// Removes bates number from PDF document page.
        /// </summary>
        /// <param name="page">The PDF document page.</param>
        public static void RemoveBatesNumber(PdfPage page)
        {
            // The content is filtered first, then the PieceInfo markers are removed from the page
            // and from its form XObjects.
            RemoveMarkedContent(page);
            RemovePieceInfo(page.CosDictionary);
        }

        #region Private Methods

        /// <summary>
        /// Rewrites the streams of the page's /Contents array with the parser in remove mode. Only
        /// the page's own streams are rewritten here, because FilterBatesNumbers does not descend
        /// into XObjects.
        /// </summary>
        private static void RemoveMarkedContent(PdfPage page)
        {
            PdfCosArray contents = (page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray);
            if (contents != null)
            {
                BatesNumberParser parser = new BatesNumberParser();
                parser.Context = page.ContentStreamContainer;
                parser.RemoveMode = true;
                // pendingContent collects the decoded bytes of the current run of non-partition
                // streams. firstPendingIndex is -1 while no run is open, and pendingCount counts
                // the streams in the run.
                PdfBlockStream pendingContent = new PdfBlockStream();
                int index = 0;
                int firstPendingIndex = -1;
                int pendingCount = 0;
                while (index < contents.Length)
                {
                    PdfCosStream contentStream = (contents[index] as PdfCosStream);
                    if (contentStream != null)
                    {
                        // Streams with Partition false are accumulated and parsed together,
                        // since one operator or block may span several of them; the run is merged
                        // into a single Flate stream when the next stream with Partition true
                        // is reached, or after the last stream.
                        if (!contentStream.Partition)
                        {
                            if (firstPendingIndex == -1)
                            {
                                firstPendingIndex = index;
                            }

                            contentStream.DecodedStream.WriteTo(pendingContent);
                            pendingCount++;
                        }
                        else
                        {
                            // Example: for the array [A, B, C, D], where only C has Partition
                            // true, A and B pile up at indexes 0 and 1. Reaching C merges them
                            // into M, giving [M, C, D]. C is then filtered on its own, D starts a
                            // new run, and the final merge gives [M, C, M2].
                            if (pendingContent.Position > 0L)
                            {
                                MergePendingRun();
                                // The merge shrinks the array, so the loop restarts just after the
                                // merged stream, which is the partition stream that triggered it.
                                // The continue skips the index++ below, so that stream is not
                                // skipped.
                                index = firstPendingIndex + 1;
                                firstPendingIndex = -1;
                                pendingContent.SetLength(0L);
                                continue;
                            }
                            else
                            {
                                // Each partition stream is filtered on its own into a fresh output
                                // stream, which then becomes its new data.
                                parser.OutputStream = new PdfBlockStream();
                                parser.ParseContent(contentStream.DecodedStream, true, true);
                                parser.OutputStream.Position = 0L;
                                // Output is compressed only if the stream already had a /Filter;
                                // the /Filter entry itself is left unchanged.
                                if (contentStream[PdfNames.Filter] != null)
                                {
                                    contentStream.InternalStream = PdfStreamFilters.Compress(parser.OutputStream);
                                }
                                else
                                {
                                    contentStream.InternalStream = parser.OutputStream;
                                }
                            }
                        }
                    }
                    index++;
                }
                // A run still open after the last stream is merged here. Its stream count is reset
                // to zero inside the merge.
                if (pendingContent.Position > 0L)
                {
                    MergePendingRun();
                }

                // Parses the pending run as one and puts a single Flate stream in its place. The
                // run is removed from its first index, so the following indexes shift back by
                // pendingCount minus one.
                void MergePendingRun()
                {
                    // The merged stream always gets FlateDecode, whatever filters the original
                    // streams in the run used.
                    pendingContent.Position = 0L;
                    parser.OutputStream = new PdfBlockStream();
                    parser.ParseContent(pendingContent, true, true);
                    parser.OutputStream.Position = 0L;
                    PdfCosStream mergedStream = new PdfCosStream();
                    mergedStream[PdfNames.Filter] = PdfNames.FlateDecode;
                    mergedStream.InternalStream = PdfStreamFilters.Compress(parser.OutputStream);
                    // Each RemoveAt at firstPendingIndex shifts the next stream of the run into
                    // that slot, so pendingCount removals delete the whole run and leave
                    // pendingCount at zero.
                    for (; pendingCount > 0; pendingCount--)
                    {
                        contents.RemoveAt(firstPendingIndex);
                    }
                    contents.Insert(firstPendingIndex, mergedStream);
                }
            }
        }

        /// <summary>
        /// Clears the PieceInfo entries marked /Private /BatesN from the given dictionary, then
        /// applies the same step to each form XObject in its /Resources. Because the step is
        /// recursive, nested forms are reached through their own resources.
        /// </summary>
        private static void RemovePieceInfo(PdfCosDictionary dictionary)
        {
            PdfCosDictionary pieceInfo = (dictionary[PdfNames.PieceInfo] as PdfCosDictionary);
            if (pieceInfo != null)
            {
                foreach (string key in pieceInfo.Keys)
                {
                    PdfCosDictionary applicationData = (pieceInfo[key] as PdfCosDictionary);
                    if (applicationData != null)
                    {
                        // Entries are matched by their /Private value only, so the key they are
                        // stored under does not matter.
                        if (applicationData.GetKeyValueAsString("/Private", "") == "/BatesN")
                        {
                            pieceInfo[key] = null;
                        }
                    }
                }
            }
            PdfCosDictionary resources = (dictionary[PdfNames.Resources] as PdfCosDictionary);
            if (resources != null)
            {
                PdfCosDictionary xObjects = (resources[PdfNames.XObject] as PdfCosDictionary);
                if (xObjects != null)
                {
                    foreach (string name in xObjects.Keys)
                    {
                        PdfCosDictionary xObject = (xObjects[name] as PdfCosDictionary);
                        if (xObject != null)
                        {
                            // Only XObjects with Subtype /Form are visited; image XObjects and
                            // entries that are not dictionaries are ignored.
                            if (xObject.GetKeyValueAsString("/Subtype", "") == "/Form")
                            {
                                RemovePieceInfo(xObject);
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}
