namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
    /// <summary>
    /// One component of a composite 'glyf' glyph: the referenced glyph, its flags, the offset (or
    /// point numbers) and the 2x2 transform.
    /// </summary>
    public class OtfCompositeGlyph
    {
        public ushort Flags;
        public ushort GlyphIndex;
        public int Argument1;
        public int Argument2;
        public double XScale;
        public double Scale01;
        public double Scale10;
        public double YScale;
    }
}
