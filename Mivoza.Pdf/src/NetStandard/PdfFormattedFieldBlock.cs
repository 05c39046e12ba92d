/*
 * A formatted text block that also stores one character, and keeps that character when the block
 * is copied or sliced through PublishDevice.
 */
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;

namespace Mivoza.Pdf.NetStandard
{
    internal class PdfFormattedFieldBlock : PdfFormattedTextBlock
    {
        char character;

        internal PdfFormattedFieldBlock() : base("")
        {
        }

        internal PdfFormattedFieldBlock(string text) : base(text)
        {
        }

        internal PdfFormattedFieldBlock(string text, PdfFont font) : base(text, font)
        {
        }

        internal PdfFormattedFieldBlock(PdfFormattedFieldBlock other) : base(other)
        {
            character = other.character;
        }

        internal char AttachStub
        {
            get { return character; }
            set { character = value; }
        }

        internal override PdfFormattedTextBlock PublishDevice(int startIndex, int length)
        {
            // Copies the block, stored character included, then swaps in the requested slice of
            // text; Substring throws if startIndex plus length passes the text's end.
            return new PdfFormattedFieldBlock(this) { Text = Text.Substring(startIndex, length) };
        }
    }
}
