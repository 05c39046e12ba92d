// Stand-in for O2S PDFView4NET's document model (PDFDocument, PDFPage and the enums the viewer sets),
// which no registry serves. The file is read with the served PdfPig: page count, page size, rotation
// and the positioned text that the page view draws and searches.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using O2S.Components.PDFView4NET.Printing;
using O2S.Components.PDFView4NET.Text;

namespace O2S.Components.PDFView4NET
{
    public enum PDFPageLayout { SinglePage, OneColumn, TwoColumnLeft, TwoColumnRight, TwoPageLeft, TwoPageRight }

    public enum PDFPageMode { UseNone, UseOutlines, UseThumbs, FullScreen, UseOC, UseAttachments }

    public enum PDFPageRotation { Rotate0 = 0, Rotate90 = 90, Rotate180 = 180, Rotate270 = 270 }

    public enum PDFZoomMode { Custom, ByWidth, ByHeight, FitPage }

    public enum PDFPageDisplayLayout { SinglePage, SinglePageContinuous }

    public enum UserInteractiveWorkMode { None, Pan, RectZoom, Highlight }

    /// <summary>XMP metadata of a document (not read by this stand-in).</summary>
    public class PDFMetadata
    {
    }

    /// <summary>Font substitution table of a page view (not used by this stand-in).</summary>
    public class PDFFontSubstitutionCollection
    {
    }

    /// <summary>
    /// A PDF document loaded from a file. No serial number is valid here (none is made), so the
    /// document works as an unregistered one: its pages show the evaluation notice.
    /// </summary>
    public class PDFDocument : Component
    {
        private readonly List<PDFPage> _pages = new List<PDFPage>();

        public PDFDocument()
        {
        }

        public PDFDocument(IContainer container) : this()
        {
            if (container != null)
                container.Add(this);
        }

        public PDFMetadata Metadata { get; set; }

        public PDFPageLayout PageLayout { get; set; }

        public PDFPageMode PageMode { get; set; }

        public string SerialNumber { get; set; }

        /// <summary>False: the stand-in knows no valid serial number.</summary>
        public bool IsRegistered
        {
            get { return false; }
        }

        public string FileName { get; private set; }

        public int PageCount
        {
            get { return _pages.Count; }
        }

        public IList<PDFPage> Pages
        {
            get { return _pages.AsReadOnly(); }
        }

        /// <summary>Raised after Load and Close.</summary>
        public event EventHandler DocumentChanged;

        public void Load(string fileName)
        {
            this.Close();
            byte[] data = File.ReadAllBytes(fileName);
            using (UglyToad.PdfPig.PdfDocument doc = UglyToad.PdfPig.PdfDocument.Open(data))
            {
                for (int i = 1; i <= doc.NumberOfPages; i++)
                {
                    _pages.Add(new PDFPage(this, i - 1, doc.GetPage(i)));
                }
            }
            this.FileName = fileName;
            OnDocumentChanged();
        }

        public void Load(Stream stream)
        {
            this.Close();
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                using (UglyToad.PdfPig.PdfDocument doc = UglyToad.PdfPig.PdfDocument.Open(ms.ToArray()))
                {
                    for (int i = 1; i <= doc.NumberOfPages; i++)
                        _pages.Add(new PDFPage(this, i - 1, doc.GetPage(i)));
                }
            }
            OnDocumentChanged();
        }

        public void Close()
        {
            bool hadPages = _pages.Count > 0;
            _pages.Clear();
            this.FileName = null;
            if (hadPages)
                OnDocumentChanged();
        }

        /// <summary>Prints the pages that the settings' printer range names.</summary>
        public void Print(PDFPrintSettings settings)
        {
            PDFPrinter.Print(this, settings);
        }

        internal void OnDocumentChanged()
        {
            if (DocumentChanged != null)
                DocumentChanged(this, EventArgs.Empty);
        }
    }

    /// <summary>One text run of a page, in PDF points with the origin at the page's top left.</summary>
    internal class PDFTextChar
    {
        public string Value;
        public float X, Y, Width, Height, FontSize;
    }

    public class PDFPage
    {
        private readonly PDFDocument _document;
        private PDFPageRotation _rotation;
        internal readonly List<PDFTextChar> Chars = new List<PDFTextChar>();

        internal PDFPage(PDFDocument document, int index, UglyToad.PdfPig.Content.Page page)
        {
            _document = document;
            this.Index = index;
            this.Width = page.Width;
            this.Height = page.Height;
            int rotation = ((page.Rotation.Value % 360) + 360) % 360;
            _rotation = (PDFPageRotation)(rotation - rotation % 90);
            foreach (UglyToad.PdfPig.Content.Letter letter in page.Letters)
            {
                UglyToad.PdfPig.Core.PdfRectangle box = letter.GlyphRectangle;
                float fontSize = (float)(letter.PointSize > 0 ? letter.PointSize : box.Height);
                Chars.Add(new PDFTextChar
                {
                    Value = letter.Value,
                    X = (float)letter.StartBaseLine.X,
                    Y = (float)(page.Height - letter.StartBaseLine.Y),
                    Width = (float)Math.Max(box.Width, fontSize * 0.3),
                    Height = fontSize,
                    FontSize = fontSize
                });
            }
        }

        public PDFDocument Document { get { return _document; } }

        /// <summary>Zero-based page index.</summary>
        public int Index { get; private set; }

        public double Width { get; private set; }

        public double Height { get; private set; }

        public PDFPageRotation Rotation
        {
            get { return _rotation; }
            set
            {
                _rotation = value;
                _document.OnDocumentChanged();
            }
        }

        /// <summary>The page text in reading order of the file.</summary>
        public string ExtractText()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (PDFTextChar c in Chars)
                sb.Append(c.Value);
            return sb.ToString();
        }

        /// <summary>
        /// Finds every case-insensitive occurrence of the text on this page; an empty text finds nothing.
        /// </summary>
        public PDFSearchTextResultCollection SearchText(string text)
        {
            PDFSearchTextResultCollection results = new PDFSearchTextResultCollection();
            if (string.IsNullOrEmpty(text))
                return results;

            // map each character of the page text to the run it comes from
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            List<int> owner = new List<int>();
            for (int i = 0; i < Chars.Count; i++)
            {
                foreach (char ch in Chars[i].Value)
                {
                    sb.Append(ch);
                    owner.Add(i);
                }
            }
            string pageText = sb.ToString();
            int pos = pageText.IndexOf(text, StringComparison.CurrentCultureIgnoreCase);
            while (pos >= 0)
            {
                List<System.Drawing.RectangleF> boxes = new List<System.Drawing.RectangleF>();
                for (int k = pos; k < pos + text.Length; k++)
                {
                    PDFTextChar c = Chars[owner[k]];
                    boxes.Add(new System.Drawing.RectangleF(c.X, c.Y - c.Height, c.Width, c.Height * 1.2f));
                }
                results.Add(new PDFSearchTextResult(this, pageText.Substring(pos, text.Length), boxes));
                pos = pageText.IndexOf(text, pos + text.Length, StringComparison.CurrentCultureIgnoreCase);
            }
            return results;
        }
    }
}
