/*
 * Holds the state shared by a top-level text parser and the nested Form XObject parsers it
 * creates: the resources in effect, which Do handling swaps while a form runs, per-font-dictionary
 * caches of decoders and metrics, the encodings handed to new decoders, the extraction options and
 * the forms being parsed. Encodings and Options are not set by the constructor; with a null
 * Options, no area filtering happens.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.NetStandard
{
    internal class TextExtractionContext
    {
        private PdfCosDictionary resources;

        private Dictionary<PdfCosDictionary, FontTextDecoder> fontDecoders;

        private Dictionary<PdfCosDictionary, PdfFontMetrics> fontMetrics;

        private PdfEncodingCollection encodings;

        private PdfTextExtractionOptions options;

        private HashSet<PdfCosDictionary> activeForms;

        internal TextExtractionContext(PdfCosDictionary resources)
        {
            this.resources = resources;

            activeForms = new HashSet<PdfCosDictionary>();

            fontDecoders = new Dictionary<PdfCosDictionary, FontTextDecoder>();

            fontMetrics = new Dictionary<PdfCosDictionary, PdfFontMetrics>();
        }

        internal PdfCosDictionary Resources { get { return resources; } set { resources = value; } }


        internal Dictionary<PdfCosDictionary, FontTextDecoder> FontDecoders => fontDecoders;
        

        internal Dictionary<PdfCosDictionary, PdfFontMetrics> FontMetrics => fontMetrics;

        internal PdfEncodingCollection Encodings { get { return encodings; } set { encodings = value; } }
        
        internal PdfTextExtractionOptions Options { get { return options; } set { options = value; } }

        internal HashSet<PdfCosDictionary> ActiveForms => activeForms;
    }
}
