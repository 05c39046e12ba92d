using System;

namespace Mivoza.Pdf.Graphics
{
  /// <summary>
  /// The basic abstract implementation of barcode.
  /// </summary>  
  public abstract class PdfBarcode
  {
    internal NetStandard.BarcodeRenderer addressMap;

    protected double left;
    
    internal double activeUrl;

    protected PdfColor backgroundColor = new PdfRgbColor(255, 255, 255);

    protected PdfColor barColor = new PdfRgbColor(0, 0, 0);

    protected PdfColor textColor = new PdfRgbColor(0, 0, 0);

    protected string data;

    private PdfBarcodeQuietZones quietZones = new PdfBarcodeQuietZones();

    protected double xDimension = 0.864;

    protected double yDimension = 50;

    /// <summary>
    /// Initializes a new instance of the <see cref="PdfBarcode"/> class.
    /// </summary>
    public PdfBarcode()
    {
      addressMap = new NetStandard.BarcodeRenderer();
      // Quiet zones are measured in multiples of the X dimension, not points, so 3 here means 3
      // modules on every side.
      quietZones.Left = quietZones.Right = quietZones.Top = quietZones.Bottom = 3;
    }

    internal PdfGraphics ExtractSymbol
    {
      // The drawing surface lives in the address map; every draw call goes through it, so it must
      // be set before Render runs.
      get { return addressMap.Graphics; }
      set { addressMap.Graphics = value; }
    }

    internal double QuietZoneLeft
    {
      get { return quietZones.Left; }
    }

    internal double QuietZoneRight
    {
      get { return quietZones.Right; }
    }

    internal double QuietZoneTop
    {
      get { return quietZones.Top; }
    }

    internal double QuietZoneBottom
    {
      get { return quietZones.Bottom; }
    }

    internal double DisposePane
    {
      get { return left; }
      set { left = value; }
    }

    internal double GenerateConfig
    {
      get { return activeUrl; }
      set { activeUrl = value; }
    }
    
    /// <summary>
    /// Gets the actual width of the barcode.
    /// </summary>
    public double Width
    {
      get { return GetActualWidth(); }
    }

    /// <summary>
    /// Gets the actual height of the barcode.
    /// </summary>
    public double Height
    {
      get { return GetActualHeight(); }
    }

    /// <summary>
    /// Gets or sets barcode background.
    /// </summary>
    /// <value>The barcode background.</value>
    public PdfColor BackgroundColor
    {
      get { return backgroundColor; }
      set { backgroundColor = value; }
    }

    /// <summary>
    /// Gets or sets bar color.
    /// </summary>
    /// <value>The color of the bar.</value>
    public PdfColor BarColor
    {
      get { return barColor; }
      set { barColor = value; }
    }

    /// <summary>
    /// Gets or sets the color of the text.
    /// </summary>
    /// <value>The color of the text.</value>
    public PdfColor TextColor
    {
      get { return textColor; }
      set { textColor = value; }
    }

    /// <summary>
    /// Gets or sets barcode data.
    /// </summary>
    /// <value>The data.</value>
    public string Data
    {
      get { return data; }
      set 
      {
        // Null and empty pass validation in the 1D barcodes, so Data can be cleared without an
        // exception.
        if (!ValidateData(value))
        {
          throw new ArgumentOutOfRangeException("Data","Unsupported characters in barcode data or invalid data length.");
        }
        data = value; 
      }
    }

    /// <summary>
    /// Gets barcode quiet zone (whitespace).
    /// </summary>
    /// <value>The quiet zones.</value>
    public PdfBarcodeQuietZones QuietZones
    {
      get { return quietZones; }
    }

    /// <summary>
    /// Gets or sets x dimension.
    /// </summary>
    /// <value>The X dimension.</value>
    public double XDimension
    {
      get { return xDimension; }
      set 
      {
        // Zero or negative would collapse every bar and make all widths zero, so it is rejected
        // here rather than at draw time.
        if (value <= 0)
        {
          throw new ArgumentOutOfRangeException("XDimension", "XDimension cannot be less than or equal to zero.");
        }
        xDimension = value; 
      }
    }

    /// <summary>
    /// Gets or sets bar height in points.
    /// </summary>
    /// <value>The Y dimension.</value>
    public virtual double YDimension
    {
      get { return yDimension; }
      set 
      {
        if (value <= 0)
        {
          throw new ArgumentOutOfRangeException("YDimension", "YDimension cannot be less than or equal to zero.");
        }
        yDimension = value; 
      }
    }

    /// <summary>
    /// Performs initialization of specific barcode instance.
    /// </summary>
    protected virtual void Initialize()
    {
    }

    /// <summary>
    /// This method calculates actual width of the barcode in points.
    /// </summary>
    /// <returns>Barcode width in points.</returns>
    protected virtual double GetActualWidth()
    {
      return 0;
    }

    /// <summary>
    /// This method calculates actual height of the barcode in points.
    /// </summary>
    /// <returns>Barcode height in points.</returns>
    protected virtual double GetActualHeight()
    {
      return 0;
    }

    /// <summary>
    /// This method validates barcode data.
    /// </summary>
    /// <param name="rawData">The raw data.</param>
    /// <returns>Returns true if data is valid, otherwise false.</returns>
    protected internal virtual bool ValidateData(string rawData)
    {
      return true;
    }

    /// <summary>
    /// Renders the barcode using specified parameters using specified graphics.
    /// </summary>
    protected internal virtual void Render()
    {
    }

    /// <summary>
    /// Draws the bars of a single symbol.
    /// </summary>
    /// <param name="symbol">The symbol to draw.</param>
    /// <param name="x">The horizontal offset of the symbol.</param>
    /// <param name="top">The top of the bars.</param>
    /// <param name="barHeight">The height of the bars.</param>
    /// <param name="unitWidth">The width of a single module.</param>
    /// <returns>The width of the drawn symbol.</returns>
    internal virtual double UnregisterDockingPane(char symbol, double x, double top, double barHeight, double unitWidth)
    {
      return 0;
    }

    /// <summary>
    /// Generates and draws actual code bars.
    /// </summary>
    protected internal double RenderBars(byte[] bars, double left, double top, double barWidth,double barHeight, bool evenIsBar)
    {
      // The caller's left is advanced as a running cursor, and the difference from the start gives
      // the drawn width.
      var start = left;
      // Widths alternate bar and space; evenIsBar chooses whether the first entry is painted or
      // skipped as a gap.
      var isBar = evenIsBar;
      for(int i = 0;i<bars.Length;i++)
      {
        if(isBar)
        {
          // Only bars are painted; spaces just move the cursor and show the background beneath.
          addressMap.FillRectangle(left, top, bars[i] * barWidth, barHeight, barColor);
        }
        left+= bars[i] * barWidth;
        isBar = !isBar;
      } 
      return left - start;
    }

    /// <summary>
    /// Generates array of bars and white spaces required to draw a barcode.
    /// </summary>
    /// <returns>Array of bars and white space widths.</returns>
    protected internal byte[] GetBarsArray(int bitCode,byte bitCount,int barCount,byte stopBarWidth)
    {
      // One extra slot holds the trailing stop bar when stopBarWidth is non-zero.
      var barsArray = new byte[stopBarWidth > 0 ? barCount + 1 : barCount];
      // The array is filled from the end, because the bit code is read starting at its least
      // significant bit.
      var index = barsArray.Length - 1;

      if (stopBarWidth > 0)
      {
        barsArray[index] = stopBarWidth;
        index--;
      }
      byte widthCount = 0;
      // Runs are counted against the lowest bit, so a run that starts at bit 0 is counted from the
      // first pass.
      var previousBit = bitCode & 1;
      for (var i = 0; i < bitCount; i++)
      {
        var bit = (bitCode >> i) & 1;
        if (bit == previousBit)
        {
          widthCount++;
        }
        else
        {
          // A change of bit closes the current run; for example, bits 0b0011 with a count of 4
          // give runs 2 and 2.
          barsArray[index] = widthCount;
          index--;
          widthCount = 1;
        }
        previousBit = bit;
      }
      // The final run is never closed inside the loop, so it is written here.
      barsArray[index] = widthCount;
      return barsArray;
    }
  }
}
