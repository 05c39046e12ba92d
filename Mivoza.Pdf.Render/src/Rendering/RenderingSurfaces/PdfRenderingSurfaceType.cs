namespace Mivoza.Pdf.Rendering.RenderingSurfaces
{
    /// <summary>The pixel layout of a rendering surface.</summary>
    public enum PdfRenderingSurfaceType
    {
        ArgbByte,
        ArgbInt,
        BgrByte,
        BgraByte,
        BgraInt,
        BlackWhite,
        Gray8,
        RgbByte,
        RgbaByte,
        RgbaInt
    }
}
