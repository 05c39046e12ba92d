/*
 * Builds a page's content as a sequence of streams in the page's Contents array. A setup stream
 * holds the save-state operator q and the page transform, which StartContent writes. The current
 * content stream receives the drawing. A close stream holds the matching restore operator Q. Clear
 * rebuilds this three-stream layout, Compress seals the current stream with Flate and opens a
 * fresh one after it, and ClearContent replaces all streams with one new stream. Optional content
 * groups are registered in the page resources and marked in the current content stream by paired
 * Begin and End calls.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a graphics that can be drawn on a page of a document.
    /// </summary>
    public class PdfPageGraphics : PdfGraphics
    {
        /// <summary>
        /// Stream placed before the drawing content; StartContent empties and rewrites it on each
        /// call.
        /// </summary>
        private PdfCosStream m_SetupStream;
        /// <summary>
        /// Stream placed after the drawing content; it holds only the restore operator Q, which
        /// balances the q written into the setup stream.
        /// </summary>
        private PdfCosStream m_CloseStream;

        internal PdfPageGraphics(PdfPage page)
            : base(page)
        {
            m_SetupStream = new PdfCosStream();
            m_SetupStream.InternalStream = new PdfBlockStream();
            m_SetupStream.Partition = true;
            m_CloseStream = new PdfCosStream();
            m_CloseStream.InternalStream = new PdfBlockStream();
            m_CloseStream.Partition = true;
            PdfTokenWriter.Write(m_CloseStream.InternalStream, " Q\n");
        }

        internal PdfCosStream HeaderStream
        {
            get
            {
                return m_SetupStream;
            }
            set
            {
                m_SetupStream = value;
            }
        }

        /// <summary>
        /// Exposes the closing stream, not the stream that drawing writes to; drawing goes to
        /// ContentStream.
        /// </summary>
        internal PdfCosStream DataStream
        {
            get
            {
                return m_CloseStream;
            }
            set
            {
                m_CloseStream = value;
            }
        }

        internal void StartContent(PdfStandardRectangle area)
        {
            // Position and length are both reset, so a repeated call replaces the earlier header
            // instead of appending to it.
            m_SetupStream.InternalStream.Position = 0;
            m_SetupStream.InternalStream.SetLength(0);
            PdfTokenWriter.Write(m_SetupStream.InternalStream, " q\n");

            // The cast treats the container as a PdfPage; its rotation is passed into the page
            // transform written next.
            int rotation = (this.graphicsContainer as PdfPage).Rotation;

            ContentStreamWriter.WritePageTransform(m_SetupStream.InternalStream, area.LLX, area.LLY, area.URX, area.URY, rotation);
        }

        internal override void ClearContent()
        {
            (this.graphicsContainer as PdfPage).NeedsXfaCollation = false;

            (this.graphicsContainer as PdfPage).SetGraphicsPosition(PdfPageGraphicsPosition.UnderExistingPageContent);
            (this.graphicsContainer as PdfPage).Graphics = null;
            var contents = this.graphicsContainer.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            // All existing streams are removed, so the array ends with only the new content stream
            // and no setup or close streams.
            contents.Clear();

            this.ContentStream = new PdfCosStream();
            this.ContentStream.InternalStream = new PdfBlockStream();
            this.ContentStream.Partition = true;
            contents.Add(ContentStream);
        }

        /// <summary>
        /// Compresses the graphics.
        /// </summary>
        public void Compress()
        {
            this.ContentStream[PdfNames.Filter] = PdfNames.FlateDecode;

            // The compressed data replaces the old buffer, which matches the FlateDecode filter
            // set above.
            this.ContentStream.InternalStream = PdfStreamFilters.Compress(this.ContentStream.InternalStream);

            var contents = this.graphicsContainer.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;

            // The new empty stream goes right after the compressed one, so later drawing stays
            // uncompressed and keeps its order. If the current stream is not in the array, IndexOf
            // returns -1 and the new stream is inserted first.
            int index = contents.IndexOf(this.ContentStream);

            this.ContentStream = new PdfCosStream();
            this.ContentStream.InternalStream = new PdfBlockStream();
            this.ContentStream.Partition = true;
            contents.Insert(index + 1, this.ContentStream);
        }

        /// <summary>
        /// Clears the graphics.
        /// </summary>
        public void Clear()
        {
            graphicsState.Clear();
            var state = new PdfGraphicsState();

            state.DashPhase = 99999999;
            state.DashPattern = new double[0];
            state.LineCap = (PdfLineCap)99999;
            state.LineJoin = (PdfLineJoin)99999;
            this.mcidCount = 0;

            graphicsState.Push(state);

            this.ContentStream = new PdfCosStream();
            this.ContentStream.InternalStream = new PdfBlockStream();
            this.ContentStream.Partition = true;

            // A fresh array replaces any existing Contents entry rather than clearing it in place.
            var arr = new PdfCosArray();
            graphicsContainer.ContentStreamContainer[PdfNames.Contents] = arr;

            m_SetupStream = new PdfCosStream();
            m_SetupStream.InternalStream = new PdfBlockStream();
            m_SetupStream.Partition = true;
            m_CloseStream = new PdfCosStream();
            m_CloseStream.InternalStream = new PdfBlockStream();
            m_CloseStream.Partition = true;
            PdfTokenWriter.Write(m_CloseStream.InternalStream, " Q\n");

            // The order setup, content, close places the drawing between q and Q once StartContent
            // has filled the setup stream.
            arr.Add(m_SetupStream);
            arr.Add(this.ContentStream);
            arr.Add(m_CloseStream);
        }

        /// <summary>
        /// Begins optional content group.
        /// </summary>
        /// <param name="ocg">The optional content group (layer).</param>
        public void BeginOptionalContentGroup(PdfOptionalContentGroup ocg)
        {
            var page = graphicsContainer as PdfPage;

            if (page.Document == null)
            {
                throw new InvalidOperationException("The page must be included in a document before creating optional content.");
            }

            var resources = this.graphicsContainer.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

            if (resources == null)
            {
                resources = new PdfCosDictionary();
                this.graphicsContainer.ContentStreamContainer[PdfNames.Resources] = resources;
            }

            var props = resources[PdfNames.Properties] as PdfCosDictionary;

            if (props == null)
            {
                props = new PdfCosDictionary();
                resources[PdfNames.Properties] = props;
            }

            // The group is stored under its escaped name with a leading slash. The same string is
            // written into the marked-content operator below, so both refer to the same entry.
            string resourceName = "/" + PdfSyntaxHelper.EscapeName(ocg.Name);
            props[resourceName] = ocg.GroupDictionary;

            page.Document.OptionalContentProperties.Groups.Add(ocg);

            // avoid duplicate ocgs on the same page when painting a page copy.
            if (page.OptionalContentGroups.IndexOf(ocg) == -1)
            {
                // BatchBuildMenu is switched on only for the duration of this single Add.
                page.OptionalContentGroups.BatchBuildMenu = true;
                page.OptionalContentGroups.Add(ocg);
                page.OptionalContentGroups.BatchBuildMenu = false;
            }

            // Each call must later be closed by EndOptionalContentGroup on the same content stream
            // to end the marked-content section.
            ContentStreamWriter.BeginOptionalContent(this.ContentStream.InternalStream, resourceName);
        }

        /// <summary>
        /// Ends optional content group.
        /// </summary>
        public void EndOptionalContentGroup()
        {
            ContentStreamWriter.EndMarkedContent(this.ContentStream.InternalStream);
        }
    }
}
