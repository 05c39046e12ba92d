namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// This is a two-state option set numbered 0 and 1. The default value of an unset field is
    /// Compress.
    /// </summary>
    internal enum DeflateMode
    {
        Compress = 0,
        Decompress = 1,
    }
}
