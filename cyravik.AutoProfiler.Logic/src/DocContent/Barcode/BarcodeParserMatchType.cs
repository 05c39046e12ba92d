/*
 * Labels how a barcode test result matched; Unmatched comes first, so it is the default value.
 */
namespace cyravik.AutoProfiler.Logic.DocContent.Barcode;

public enum BarcodeParserMatchType
{
    Unmatched,
    Standard,
    Multi,
    Group
}
