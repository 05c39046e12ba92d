/*
 * Sets up Codabar on Pdf1DBarcode: Initialize fixes 'A' as start and 'B' as stop, limits the data
 * to digits and six punctuation marks, and gives each character a seven-entry width pattern. There
 * is no checksum override, so GetCheckSumSymbols stays null and the encoded string is start, data
 * and stop.
 */
namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// This class represents a Codabar Barcode.
  /// </summary>
  public class PdfCodabarBarcode : Pdf1DBarcode
  {
    public PdfCodabarBarcode()
    {

    }

    /// <summary>
    /// Without an explicit initializer this still chains to the parameterless base constructor, so
    /// Initialize has run before Data is validated.
    /// </summary>
    public PdfCodabarBarcode(string data)
    {
      Data = data;
    }

    /// <summary>
    /// Additional initializations of barcode
    /// </summary>
    protected override void Initialize()
    {
      startSymbol = 'A';
      stopSymbol = 'B';
      // 'A' and 'B' are not allowed here, so they can enter the encoded string only as start and
      // stop symbols.
      allowedSymbols = "0123456789-$:/.+";

      // Each pattern alternates bar and space starting with a bar, as drawn by the base class.
      // Every value is 0, so GetSymbolByValue cannot tell these entries apart.
      symbolTable['0'] = new NetStandard.BarcodeSymbol('0', 0, new byte[] { 1, 1, 1, 1, 1, 2, 2 });
      symbolTable['1'] = new NetStandard.BarcodeSymbol('1', 0, new byte[] { 1, 1, 1, 1, 2, 2, 1 });
      symbolTable['2'] = new NetStandard.BarcodeSymbol('2', 0, new byte[] { 1, 1, 1, 2, 1, 1, 2 });
      symbolTable['3'] = new NetStandard.BarcodeSymbol('3', 0, new byte[] { 2, 2, 1, 1, 1, 1, 1 });
      symbolTable['4'] = new NetStandard.BarcodeSymbol('4', 0, new byte[] { 1, 1, 2, 1, 1, 2, 1 });
      symbolTable['5'] = new NetStandard.BarcodeSymbol('5', 0, new byte[] { 2, 1, 1, 1, 1, 2, 1 });
      symbolTable['6'] = new NetStandard.BarcodeSymbol('6', 0, new byte[] { 1, 2, 1, 1, 1, 1, 2 });
      symbolTable['7'] = new NetStandard.BarcodeSymbol('7', 0, new byte[] { 1, 2, 1, 1, 2, 1, 1 });
      symbolTable['8'] = new NetStandard.BarcodeSymbol('8', 0, new byte[] { 1, 2, 2, 1, 1, 1, 1 });
      symbolTable['9'] = new NetStandard.BarcodeSymbol('9', 0, new byte[] { 2, 1, 1, 2, 1, 1, 1 });
      symbolTable['-'] = new NetStandard.BarcodeSymbol('-', 0, new byte[] { 1, 1, 1, 2, 2, 1, 1 });
      symbolTable['$'] = new NetStandard.BarcodeSymbol('$', 0, new byte[] { 1, 1, 2, 2, 1, 1, 1 });
      symbolTable[':'] = new NetStandard.BarcodeSymbol(':', 0, new byte[] { 2, 1, 1, 1, 2, 1, 2 });
      symbolTable['/'] = new NetStandard.BarcodeSymbol('/', 0, new byte[] { 2, 1, 2, 1, 1, 1, 2 });
      symbolTable['.'] = new NetStandard.BarcodeSymbol('.', 0, new byte[] { 2, 1, 2, 1, 2, 1, 1 });
      symbolTable['+'] = new NetStandard.BarcodeSymbol('+', 0, new byte[] { 1, 1, 2, 1, 2, 1, 2 });
      symbolTable['A'] = new NetStandard.BarcodeSymbol('A', 0, new byte[] { 1, 1, 2, 2, 1, 2, 1 });
      symbolTable['B'] = new NetStandard.BarcodeSymbol('B', 0, new byte[] { 1, 2, 1, 2, 1, 1, 2 });
    }
  }
}
