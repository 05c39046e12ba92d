/*
 * Sets up Code 11: Initialize makes '*' the start and stop symbol, allows digits and '-', gives
 * them values 0 to 10, and turns the checksum on. GetCheckSumSymbols computes a first check
 * character from weighted data values. It adds a second one over the data plus the first when that
 * string reaches ten characters. The result is encoded between the data and the stop symbol, and
 * appears in the text only when ShowCheckSum is set.
 */
namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// Represents a Code11 Barcode.
  /// </summary>
  public class PdfCode11Barcode : Pdf1DBarcode
  {
    public PdfCode11Barcode()
    {
    }

    public PdfCode11Barcode(string data) : base(data)
    {
    }
 
    /// <summary>
    /// Additional initializations of barcode
    /// </summary>
    protected override void Initialize()
    {
      startSymbol = '*';
      stopSymbol = '*';
      allowedSymbols = "0123456789-";
      // Replaces the base default of false, so a checksum is added unless the caller turns it off.
      enableCheckSum = true;
      symbolTable['0'] = new NetStandard.BarcodeSymbol('0', 0, new byte[] { 1, 1, 1, 1, 2 });
      symbolTable['1'] = new NetStandard.BarcodeSymbol('1', 1, new byte[] { 2, 1, 1, 1, 2 });
      symbolTable['2'] = new NetStandard.BarcodeSymbol('2', 2, new byte[] { 1, 2, 1, 1, 2 });
      symbolTable['3'] = new NetStandard.BarcodeSymbol('3', 3, new byte[] { 2, 2, 1, 1, 1 });
      symbolTable['4'] = new NetStandard.BarcodeSymbol('4', 4, new byte[] { 1, 1, 2, 1, 2 });
      symbolTable['5'] = new NetStandard.BarcodeSymbol('5', 5, new byte[] { 2, 1, 2, 1, 1 });
      symbolTable['6'] = new NetStandard.BarcodeSymbol('6', 6, new byte[] { 1, 2, 2, 1, 1 });
      symbolTable['7'] = new NetStandard.BarcodeSymbol('7', 7, new byte[] { 1, 1, 1, 2, 2 });
      symbolTable['8'] = new NetStandard.BarcodeSymbol('8', 8, new byte[] { 2, 1, 1, 2, 1 });
      symbolTable['9'] = new NetStandard.BarcodeSymbol('9', 9, new byte[] { 2, 1, 1, 1, 1 });
      symbolTable['-'] = new NetStandard.BarcodeSymbol('-',10, new byte[] { 1, 1, 2, 1, 1 });
      // The '*' entry shares value 0 with '0'.
      symbolTable['*'] = new NetStandard.BarcodeSymbol('*', 0, new byte[] { 1, 1, 2, 2, 1 });
    }

    protected internal override char[] GetCheckSumSymbols()
    {
      if (enableCheckSum)
      {
        char checkX = '\0';
        char checkC = '\0';
        var checkValue = 0;
        var data1 = data;
        var dataLength = data1.Length;

        // calculate checksum for C
        for (var i = 0; i < dataLength; i++)
        {
          // Weights run 1 to 10 from the right and then repeat. Example "12": 1 × 2 + 2 × 1 = 4,
          // and 4 mod 11 = 4, which maps back to '4'.
          var weight = (dataLength - i) % 10;
          if (weight == 0)
          {
            weight = 10;
          }
          var deviceContext = symbolTable[data1[i]];
          if (deviceContext != null)
          {
            checkValue += deviceContext.SymbolValue * weight;
          }
        }
        // Gives 0 to 10, and each of these values has a table entry; 10 maps to '-'.
        checkValue %= 11;
        checkX = GetSymbolByValue(checkValue);

        if (checkX != '\0')
        {
          data1 += checkX.ToString();
        }

        // calculate checksum for K
        if (data1.Length >= 10)
        {
          checkValue = 0;
          dataLength = data1.Length;
          for (var i = 0; i < dataLength; i++)
          {
            // Here weights run 1 to 9 from the right, and the first check character counts as
            // data.
            var weight = (dataLength - i) % 9;
            if (weight == 0)
            {
              weight = 9;
            }
            var deviceContext = symbolTable[data1[i]];
            if (deviceContext != null)
            {
              checkValue += deviceContext.SymbolValue * weight;
            }
          }
          checkValue %= 11;
          checkC = GetSymbolByValue(checkValue);
        }

        // checkC stays '\0' only when the second check was not computed, so the array holds one or
        // two characters.
        var checkSumLength = 1;
        if (checkC != '\0')
        {
          checkSumLength++; 
        }
        var checkSumSymbols = new char[checkSumLength];
        checkSumSymbols[0] = checkX;
        if (checkC != '\0')
        {
          checkSumSymbols[1] = checkC;
        }
        return checkSumSymbols;
      }
      return null;
    }
  }
}
