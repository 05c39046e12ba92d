/*
 * Carries one barcode hit from a parser test, with where it lies and how sure it is; an unset
 * MatchType reads as Unmatched.
 */
namespace cyravik.AutoProfiler.Logic.DocContent.Barcode;

public class BarcodeParserTestResult
{
    public string Key { get; set; }
    public string Value { get; set; }
    public BarcodeParserTestResultPosition Position { get; set; }
    public double Confidence { get; set; }
    public string TempImageFile { get; set; }
    public BarcodeParserMatchType MatchType { get; set; }
}
