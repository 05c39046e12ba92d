/*
 * Translates barcode-type and scan-direction flags between the settings enums and Vintasoft's
 * enums through extension methods. Each method starts from a default value and ORs in one target
 * flag for every source flag that HasFlag finds set, so combined selections carry over. The
 * mapping toward Vintasoft checks more kinds than the mapping back.
 */
using cyravik.Contract.Configuration.AutoProfiler;
using Vintasoft.Barcode;

namespace cyravik.AutoProfiler.Logic.DocContent.Barcode;

public static class BarcodeEnumMapper
{
    /// <summary>
    /// Example: Code128 | QR in the settings maps to Vintasoft Code128 | QR, with every other
    /// checked flag adding nothing.
    /// </summary>
    public static BarcodeType ToVintasoftType(this SingleBarcodeParserSettings.BarcodeType inputType)
    {
        // Starting value, returned as is when no checked flag is set in the input.
        var result = BarcodeType.Unknown;

        // HasFlag is true only when every bit of the named flag is present in the input.
        if (inputType.HasFlag(SingleBarcodeParserSettings.BarcodeType.Codabar))
            result |= BarcodeType.Codabar;

        if (inputType.HasFlag(SingleBarcodeParserSettings.BarcodeType.Code128))
            result |= BarcodeType.Code128;

        if (inputType.HasFlag(SingleBarcodeParserSettings.BarcodeType.Code39))
            result |= BarcodeType.Code39;

        if (inputType.HasFlag(SingleBarcodeParserSettings.BarcodeType.DataMatrix))
            result |= BarcodeType.DataMatrix;

        if (inputType.HasFlag(SingleBarcodeParserSettings.BarcodeType.QR))
            result |= BarcodeType.QR;

        if (inputType.HasFlag(SingleBarcodeParserSettings.BarcodeType.UPCA))
            result |= BarcodeType.UPCA;

        if (inputType.HasFlag(SingleBarcodeParserSettings.BarcodeType.Interleaved2of5))
            result |= BarcodeType.Interleaved2Of5;

        if (inputType.HasFlag(SingleBarcodeParserSettings.BarcodeType.EAN13))
            result |= BarcodeType.EAN13;

        if (inputType.HasFlag(SingleBarcodeParserSettings.BarcodeType.None))
            result |= BarcodeType.Unknown;

        // The names differ here: the settings' Standard2of5 maps to Vintasoft's Industrial2Of5.
        if (inputType.HasFlag(SingleBarcodeParserSettings.BarcodeType.Standard2of5))
            result |= BarcodeType.Industrial2Of5;

        if (inputType.HasFlag(SingleBarcodeParserSettings.BarcodeType.UPCE))
            result |= BarcodeType.UPCE;

        if (inputType.HasFlag(SingleBarcodeParserSettings.BarcodeType.Matrix2of5))
            result |= BarcodeType.Matrix2of5;

        if (inputType.HasFlag(SingleBarcodeParserSettings.BarcodeType.PDF417))
            result |= BarcodeType.PDF417;

        if (inputType.HasFlag(SingleBarcodeParserSettings.BarcodeType.CodeEmbedded))
            result |= BarcodeType.CodeEmbedded;

        if (inputType.HasFlag(SingleBarcodeParserSettings.BarcodeType.ITF14))
            result |= BarcodeType.ITF14;

        if (inputType.HasFlag(SingleBarcodeParserSettings.BarcodeType.UPCWithAddOn))
            result |= BarcodeType.UPCWithAddOn;

        return result;
    }

    /// <summary>
    /// Reverses the mapping above for the same first eleven checks only; Vintasoft flags such as
    /// Matrix2of5, PDF417, CodeEmbedded, ITF14 or UPCWithAddOn add nothing, so a round trip drops
    /// them.
    /// </summary>
    public static SingleBarcodeParserSettings.BarcodeType ToSettingsType(this BarcodeType inputType)
    {
        // Result when none of the checked Vintasoft flags is set.
        var result = SingleBarcodeParserSettings.BarcodeType.None;

        if (inputType.HasFlag(BarcodeType.Codabar))
            result |= SingleBarcodeParserSettings.BarcodeType.Codabar;

        if (inputType.HasFlag(BarcodeType.Code128))
            result |= SingleBarcodeParserSettings.BarcodeType.Code128;

        if (inputType.HasFlag(BarcodeType.Code39))
            result |= SingleBarcodeParserSettings.BarcodeType.Code39;

        if (inputType.HasFlag(BarcodeType.DataMatrix))
            result |= SingleBarcodeParserSettings.BarcodeType.DataMatrix;

        if (inputType.HasFlag(BarcodeType.QR))
            result |= SingleBarcodeParserSettings.BarcodeType.QR;

        if (inputType.HasFlag(BarcodeType.UPCA))
            result |= SingleBarcodeParserSettings.BarcodeType.UPCA;

        if (inputType.HasFlag(BarcodeType.Interleaved2Of5))
            result |= SingleBarcodeParserSettings.BarcodeType.Interleaved2of5;

        if (inputType.HasFlag(BarcodeType.EAN13))
            result |= SingleBarcodeParserSettings.BarcodeType.EAN13;

        if (inputType.HasFlag(BarcodeType.Unknown))
            result |= SingleBarcodeParserSettings.BarcodeType.None;

        if (inputType.HasFlag(BarcodeType.Industrial2Of5))
            result |= SingleBarcodeParserSettings.BarcodeType.Standard2of5;

        if (inputType.HasFlag(BarcodeType.UPCE))
            result |= SingleBarcodeParserSettings.BarcodeType.UPCE;

        return result;
    }

    /// <summary>
    /// The four straight directions map one to one, and Angle45and135 maps to BackSlash alone.
    /// Example: TopToBottom | LeftToRight gives VerticalTopBottom | HorizontalLeftRight.
    /// </summary>
    public static ScanDirection ToVintasoftType(this SingleBarcodeParserSettings.ScanDirection inputDirection)
    {
        var result = ScanDirection.None;

        if (inputDirection.HasFlag(SingleBarcodeParserSettings.ScanDirection.TopToBottom))
            result |= ScanDirection.VerticalTopBottom;
        if (inputDirection.HasFlag(SingleBarcodeParserSettings.ScanDirection.BottomToTop))
            result |= ScanDirection.VerticalBottomTop;

        if (inputDirection.HasFlag(SingleBarcodeParserSettings.ScanDirection.LeftToRight))
            result |= ScanDirection.HorizontalLeftRight;
        if (inputDirection.HasFlag(SingleBarcodeParserSettings.ScanDirection.RightToLeft))
            result |= ScanDirection.HorizontalRightLeft;

        if (inputDirection.HasFlag(SingleBarcodeParserSettings.ScanDirection.Angle45and135))
            result |= ScanDirection.BackSlash;

        if (inputDirection.HasFlag(SingleBarcodeParserSettings.ScanDirection.None))
            result |= ScanDirection.None;

        return result;
    }
}
