// Stand-in for O2S PDFView4NET's text types (search results and text selection), which no registry
// serves.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace O2S.Components.PDFView4NET.Text
{
    /// <summary>One occurrence of a searched text on a page; Bounds are in PDF points from the top left.</summary>
    public class PDFSearchTextResult
    {
        internal PDFSearchTextResult(PDFPage page, string text, List<RectangleF> bounds)
        {
            this.Page = page;
            this.Text = text;
            this.Bounds = bounds;
        }

        public PDFPage Page { get; private set; }

        public string Text { get; private set; }

        public List<RectangleF> Bounds { get; private set; }
    }

    public class PDFSearchTextResultCollection : List<PDFSearchTextResult>
    {
    }

    /// <summary>The search results of one page.</summary>
    public class PDFPageSearchTextResult
    {
        internal PDFPageSearchTextResult(PDFPage page, PDFSearchTextResultCollection results)
        {
            this.Page = page;
            this.SearchTextResults = results;
        }

        public PDFPage Page { get; private set; }

        public PDFSearchTextResultCollection SearchTextResults { get; private set; }
    }

    public class PDFPageSearchTextResultCollection : List<PDFPageSearchTextResult>
    {
    }

    public class PDFTextSelection
    {
        internal PDFTextSelection(string text)
        {
            this.Text = text;
        }

        public string Text { get; private set; }
    }
}

namespace O2S.Components.PDFView4NET
{
    public class AfterTextSelectEventArgs : EventArgs
    {
        public AfterTextSelectEventArgs(Text.PDFTextSelection textSelection)
        {
            this.TextSelection = textSelection;
        }

        public Text.PDFTextSelection TextSelection { get; private set; }
    }
}
