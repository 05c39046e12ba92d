// Stand-in for TesseractOCR (the .NET Tesseract wrapper, not served): the enums its callers name.
namespace TesseractOCR.Enums
{
    /// <summary>Tesseract's OCR engine modes (--oem).</summary>
    public enum EngineMode
    {
        TesseractOnly = 0,
        LstmOnly = 1,
        TesseractAndLstm = 2,
        Default = 3
    }

    /// <summary>Tesseract's page segmentation modes (--psm).</summary>
    public enum PageSegMode
    {
        OsdOnly = 0,
        Auto = 3
    }

    /// <summary>The scripts Tesseract's osd data names.</summary>
    public enum ScriptName
    {
        Unknown,
        Latin,
        Fraktur,
        Greek,
        Cyrillic,
        Arabic,
        Hebrew,
        Armenian,
        Georgian,
        Devanagari,
        Bengali,
        Gujarati,
        Gurmukhi,
        Kannada,
        Malayalam,
        Oriya,
        Tamil,
        Telugu,
        Thai,
        Lao,
        Khmer,
        Myanmar,
        Tibetan,
        Sinhala,
        Ethiopic,
        Han,
        HanS,
        HanT,
        Hangul,
        Japanese,
        Katakana,
        Hiragana
    }

    public enum RotationDirection
    {
        Clockwise,
        AntiClockwise
    }

    /// <summary>Leptonica's file formats (IFF_*).</summary>
    public enum ImageFormat
    {
        Png = 3
    }
}
