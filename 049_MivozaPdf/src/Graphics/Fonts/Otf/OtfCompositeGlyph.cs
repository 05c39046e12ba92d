namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
    /// <summary>
    /// One component of a composite 'glyf' glyph: the referenced glyph, its flags, the offset (or
    /// point numbers) and the 2x2 transform.
    /// </summary>
    internal class OtfCompositeGlyph
    {
        internal ushort Flags;
        internal ushort GlyphIndex;
        internal int Argument1;
        internal int Argument2;
        internal double XScale;
        internal double Scale01;
        internal double Scale10;
        internal double YScale;
    }
}
