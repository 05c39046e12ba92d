/*
 * Lays out and draws one-dimensional barcodes from a table of bar and space width patterns. A
 * subclass's Initialize fills the symbol table, allowed characters and start and stop symbols; the
 * Data setter then checks input with ValidateData. GetBarcodeSymbols builds the encoded string as
 * start, data, checksum and stop. GetBarcodeWidth sums that string's widths in modules, and
 * GetActualWidth scales the sum by xDimension. Render fills the background, shrinks the bars to
 * leave room for text, draws each symbol through UnregisterDockingPane from left to right, and
 * finally draws the text.
 */
namespace Mivoza.Pdf.Graphics
{
  using System.Collections.Generic;
  using Mivoza.Pdf.NetStandard;

  /// <summary>
  /// This object represents base implementation of 1D barcodes.
  /// </summary>
  // ReSharper disable once InconsistentNaming
  public abstract class Pdf1DBarcode : PdfBarcode
  {
    /// <summary>
    /// Points removed from each bar's width, half taken from each side when drawing; a bar no wider
    /// than this is skipped, but its position still advances.
    /// </summary>
    protected double barWidthReduction;

    protected bool enableCheckSum;

    protected PdfFont font;

    protected PdfBarcodeTextPosition barcodeTextPosition;

    protected bool showCheckSum;

    protected bool showStartStopCharacters;

    /// <summary>
    /// When non-null, the data length must equal one of these values; null allows any length.
    /// </summary>
    protected int[] requiredLength;

    /// <summary>
    /// The value '\0' means no start symbol, and GetBarcodeSymbols then adds nothing; the same
    /// holds for stopSymbol.
    /// </summary>
    protected char startSymbol;

    protected char stopSymbol;

    /// <summary>
    /// The gap between symbols, in modules; Render multiplies it by xDimension.
    /// </summary>
    protected double intercharacterGapSize;

    /// <summary>
    /// Every data character must occur in this string, so with the empty default any non-empty data
    /// is rejected.
    /// </summary>
    protected string allowedSymbols;

    /// <summary>
    /// Every character of the encoded string must be a key here, because UnregisterDockingPane
    /// indexes the table directly.
    /// </summary>
    internal Dictionary<char, BarcodeSymbol> symbolTable;

    public Pdf1DBarcode()
    {
      enableCheckSum = false;
      xDimension = 0.864f;
      font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
      barcodeTextPosition = PdfBarcodeTextPosition.Bottom;
      showCheckSum = false;
      showStartStopCharacters = true;
      intercharacterGapSize = 1;
      // The base constructor set all four quiet zones to 3; only left and right change to 2 here.
      // All four are in modules, since they are multiplied by xDimension.
      QuietZones.Left = QuietZones.Right = 2;
      requiredLength = null;
      startSymbol = '\0';
      stopSymbol = '\0';
      allowedSymbols = "";
      symbolTable = new Dictionary<char, BarcodeSymbol>();
      barWidthReduction = 0;
      // Runs last, so values a subclass sets in Initialize replace the defaults above.
      Initialize();
    }

    public Pdf1DBarcode(string data)
      : this()
    {
      // The chained constructor has already run Initialize, so validation uses the subclass's
      // allowed symbols and lengths.
      Data = data;
    }

    /// <summary>
    /// Gets or sets bar width reduction.
    /// </summary>
    public double BarWidthReduction
    {
      get { return barWidthReduction; }
      set { barWidthReduction = value; }
    }

    /// <summary>
    /// Gets or sets the flag indicating if barcode should include CheckSum characters.
    /// </summary>
    public bool EnableCheckSum
    {
      get { return enableCheckSum; }
      set { enableCheckSum = value; }
    }

    public PdfFont Font
    {
      get { return font; }
      set { font = value; }
    }

    /// <summary>
    /// Gets or sets the text position.
    /// </summary>
    public PdfBarcodeTextPosition BarcodeTextPosition
    {
      get { return barcodeTextPosition; }
      set { barcodeTextPosition = value; }
    }

    /// <summary>
    /// Gets or sets the flag indicating if barcode should show CheckSum characters.
    /// </summary>
    public bool ShowCheckSum
    {
      get { return showCheckSum; }
      set { showCheckSum = value; }
    }

    internal int[] RequiredLength
    {
      get { return requiredLength; }
      set { requiredLength = value; }
    }

    internal char StartSymbol
    {
      get { return startSymbol; }
      set { startSymbol = value; }
    }

    internal char StopSymbol
    {
      get { return stopSymbol; }
      set { stopSymbol = value; }
    }

    internal double IntercharacterGapSize
    {
      get { return intercharacterGapSize; }
      set { intercharacterGapSize = value; }
    }

    internal string AllowedSymbols
    {
      get { return allowedSymbols; }
      set { allowedSymbols = value; }
    }

    internal Dictionary<char, BarcodeSymbol> SymbolTable
    {
      get { return symbolTable; }
      set { symbolTable = value; }
    }

    /// <summary>
    /// Additional initializations of barcode
    /// </summary>
    protected override void Initialize()
    {
    }

    /// <summary>
    /// Gets the actual width of the barcode.
    /// </summary>
    /// <returns></returns>
    protected override double GetActualWidth()
    {
      // For example, 100 modules at the default 0.864 give 86.4 points.
      return GetBarcodeWidth() * xDimension;
    }

    protected override double GetActualHeight()
    {
      // Default example: 50 + (3 + 3) × 0.864 = 55.184, plus 10 for the font size when text is Top
      // or Bottom, giving 65.184. None and embedded positions add no height.
      var barcodeHeight = yDimension + (QuietZoneTop + QuietZoneBottom) * xDimension;
      if (barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
      {
        if (font != null)
        {
          barcodeHeight += font.Size;
        }
      }
      return barcodeHeight;
    }

    /// <summary>
    /// Validates the barcode data.
    /// </summary>
    /// <param name="rawData">The raw data.</param>
    /// <returns></returns>
    protected internal override bool ValidateData(string rawData)
    {
      // Null or empty data is accepted without checking symbols or length.
      if (rawData == null || rawData.Length == 0)
      {
        return true;
      }
      for (var i = 0; i < rawData.Length; i++)
      {
        if (allowedSymbols.IndexOf(rawData[i]) == -1)
        {
          return false;
        }
      }
      if (requiredLength != null)
      {
        // Returns true at the first allowed length that matches, and false if none matches.
        for (var i = 0; i < requiredLength.Length; i++)
        {
          if (rawData.Length == requiredLength[i])
          {
            return true;
          }
        }
        return false;
      }
      return true;
    }

    /// <summary>
    /// Renders the barcode on specified page using specified parameters.
    /// </summary>
    protected internal override void Render()
    {
      // GetBarcodeWidth builds the symbol string again on its own; both calls must yield the same
      // string for layout and drawing to agree.
      var symbols = GetBarcodeSymbols();
      var barcodeWidth = GetBarcodeWidth() * xDimension;
      // Returns without drawing anything when the computed width is zero.
      if (barcodeWidth == 0)
      {
        return;
      }
      double textWidth = 0;
      double textFontHeight = 0;
      // Height and Width are the full box, including quiet zones and text.
      var barcodeHeight = Height;
      var barcodeWidth1 = Width;
      // Bars start below the top quiet zone, measured from the vertical origin activeUrl.
      var top = activeUrl + QuietZoneTop * xDimension;
      var barcodeText = GetBarcodeText();
      if (barcodeTextPosition != PdfBarcodeTextPosition.None)
      {
        textWidth = font.GetTextWidth(barcodeText);
        textFontHeight = font.Size;
      }
      if (backgroundColor != null)
      {
        addressMap.FillRectangle(left, activeUrl, barcodeWidth1, barcodeHeight, backgroundColor);
      }
      // From here on, barcodeHeight excludes the top and bottom quiet zones; the text box below
      // also uses this reduced height.
      barcodeHeight -= (QuietZoneTop + QuietZoneBottom) * xDimension;
      var barHeight = barcodeHeight;
      if (barcodeTextPosition != PdfBarcodeTextPosition.None)
      {
        if (barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
        {
          // With text above or below, the bars lose the font height plus 1 point. With Top the
          // bars also move down by that amount, so the text sits above them. Embedded positions
          // keep the full bar height, and the text is drawn over the bars.
          barHeight = barcodeHeight - textFontHeight - 1;
          if (barcodeTextPosition == PdfBarcodeTextPosition.Top)
          {
            top += textFontHeight + 1;
          }
        }
      }
      // Running x offset from left, starting after the left quiet zone.
      var unit = QuietZoneLeft * xDimension;
      for (var l = 0; l < symbols.Length; l++)
      {
        var localOffset = UnregisterDockingPane(symbols[l], unit, top, barHeight, xDimension);
        // Advances by the drawn symbol width plus one gap.
        unit = unit + localOffset + intercharacterGapSize * xDimension;
      }
      if (barcodeTextPosition != PdfBarcodeTextPosition.None)
      {
        // Top and TopEmbedded align the text to the top; every other position aligns it to the
        // bottom.
        var valign = barcodeTextPosition == PdfBarcodeTextPosition.Top ||
                     barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded ?
                   PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom;
        addressMap.DrawText(barcodeText, font, left, activeUrl + QuietZoneTop * xDimension, barcodeWidth,
          barcodeHeight, textWidth, valign, textColor, backgroundColor);
      }
    }

    /// <summary>
    /// Draws one symbol: even indices of Widths are bars and odd indices are spaces, each scaled by
    /// unitWidth. Returns the symbol's width in points. Example: widths {1, 2, 1} at 0.864 with no
    /// reduction draw a 0.864 bar, skip 1.728, draw a 0.864 bar, and return 3.456. A character
    /// missing from the table makes the dictionary indexer throw KeyNotFoundException.
    /// </summary>
    internal override double UnregisterDockingPane(char symbol, double x, double top, double barHeight,
      double unitWidth)
    {
      var deviceContext = symbolTable[symbol];
      var unitX = x;
      // x becomes a page coordinate here; left and unitX are subtracted again at the return.
      x = left + x;
      if (deviceContext != null)
      {
        for (var i = 0; i < deviceContext.Widths.Length; i++)
        {
          if (i % 2 == 0)
          {
            if (deviceContext.Widths[i] * unitWidth - barWidthReduction > 0)
            {
              addressMap.FillRectangle(x + barWidthReduction / 2, top,
                      deviceContext.Widths[i] * unitWidth - barWidthReduction, barHeight, barColor);
            }
          }
          x += deviceContext.Widths[i] * unitWidth;
        }
      }
      return x - left - unitX;
    }

    /// <summary>
    /// Returns the module count of a symbol through GetWidth(1). Characters not in the table count
    /// as 0 here, unlike in drawing.
    /// </summary>
    internal virtual double FormatTemplate(char symbol)
    {
      double encodedSymbolWidth = 0;
      if (symbolTable.ContainsKey(symbol))
      {
        encodedSymbolWidth = symbolTable[symbol].GetWidth(1);
      }
      return encodedSymbolWidth;
    }

    /// <summary>
    /// Works in modules, not points. Example: quiet zones of 2, two symbols of 9 modules and a gap
    /// of 1 give 2 + 9 + 1 + 9 + 2 = 23. No gap follows the last symbol.
    /// </summary>
    protected internal virtual double GetBarcodeWidth()
    {
      double barcodeWidth = QuietZoneLeft;
      var symbols = GetBarcodeSymbols();
      for (var i = 0; i < symbols.Length; i++)
      {
        barcodeWidth += FormatTemplate(symbols[i]);
        if (i != symbols.Length - 1)
        {
          barcodeWidth += intercharacterGapSize;
        }
      }
      barcodeWidth += QuietZoneRight;
      return barcodeWidth;
    }

    /// <summary>
    /// Scans the table linearly and returns the first entry with this value, or '\0' if none has
    /// it; when several entries share a value, dictionary enumeration order decides which one is
    /// returned.
    /// </summary>
    protected char GetSymbolByValue(int checkValue)
    {
      foreach (var keyValuePair in symbolTable)
      {
        if (keyValuePair.Value.SymbolValue == checkValue)
        {
          return keyValuePair.Value.Symbol;
        }
      }
      return '\0';
    }

    /// <summary>
    /// Null means no checksum; subclasses override this to supply one.
    /// </summary>
    protected internal virtual char[] GetCheckSumSymbols()
    {
      return null;
    }

    /// <summary>
    /// Checksum symbols are always encoded when present; ShowCheckSum only affects the printed
    /// text. Start and stop symbols are added only when they are set and showStartStopCharacters is
    /// true.
    /// </summary>
    protected virtual string GetBarcodeSymbols()
    {
      char[] checkSumSymbols = null;
      var checksumSymbol = "";
      checkSumSymbols = GetCheckSumSymbols();
      if (checkSumSymbols != null)
      {
        for (var i = 0; i < checkSumSymbols.Length; i++)
        {
          checksumSymbol += checkSumSymbols[i];
        }
      }
      var startSymbolText = startSymbol != '\0' && showStartStopCharacters ? new string(startSymbol, 1) : "";
      var stopSymbolText = stopSymbol != '\0' && showStartStopCharacters ? new string(stopSymbol, 1) : "";
      return startSymbolText + GetDataToEncode(data) + checksumSymbol + stopSymbolText;
    }

    /// <summary>
    /// Uses the raw data, not GetDataToEncode, and never adds start or stop symbols.
    /// </summary>
    protected virtual string GetBarcodeText()
    {
      var barcodeText = data;
      var checkSumSymbols = GetCheckSumSymbols();
      if (showCheckSum && checkSumSymbols != null)
      {
        for (var i = 0; i < checkSumSymbols.Length; i++)
        {
          barcodeText += checkSumSymbols[i];
        }
      }
      return barcodeText;
    }

    /// <summary>
    /// A hook for subclasses to change data before encoding; by default it returns the data
    /// unchanged.
    /// </summary>
    protected virtual string GetDataToEncode(string originalData)
    {
      return originalData;
    }
  }
}
