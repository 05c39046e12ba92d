using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;

namespace Mivoza.Pdf.NetStandard
{
    internal class SolutionSerializer : PdfFormattedTextBlock
    {
        char character;

        internal SolutionSerializer() : base("")
        {
        }

        internal SolutionSerializer(string text) : base(text)
        {
        }

        internal SolutionSerializer(string text, PdfFont font) : base(text, font)
        {
        }

        internal SolutionSerializer(SolutionSerializer other) : base(other)
        {
            // The base copy cannot see this field.
            character = other.character;
        }

        internal char AttachStub
        {
            get { return character; }
            set { character = value; }
        }

        internal override PdfFormattedTextBlock PublishDevice(int startIndex, int length)
        {
            // Copying keeps the extra character, then only the text is cut; Substring throws when
            // startIndex plus length exceeds Text.
            return new SolutionSerializer(this) { Text = Text.Substring(startIndex, length) };
        }
    }
}
