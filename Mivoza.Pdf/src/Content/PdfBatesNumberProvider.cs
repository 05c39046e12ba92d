using System.Globalization;

namespace Mivoza.Pdf.Content
{
  /// <summary>
  /// Provides Bates numbers for this watermark.
  /// </summary>
  public class PdfBatesNumberProvider
  {
    /// <summary>
    /// With these defaults, offset 0 yields "000001".
    /// </summary>
    public PdfBatesNumberProvider()
    {
      _startNumber = 1;
      _numberOfDigits = 6;
      _prefix = "";
      _suffix = "";
    }

    /// <summary>
    /// Start number.
    /// </summary>
    public int StartNumber
    {
      get { return _startNumber; }
      set { _startNumber = value; }
    }

    /// <summary>
    /// Number of digits.
    /// </summary>
    public int NumberOfDigits
    {
      get { return _numberOfDigits; }
      set { _numberOfDigits = value; }
    }

    /// <summary>
    /// Prefix.
    /// </summary>
    public string Prefix
    {
      get { return _prefix; }
      // Null is stored as empty, so the XML description and every Bates number always get a string
      // here.
      set { _prefix = value == null ? "" : value; }
    }

    /// <summary>
    /// Suffix.
    /// </summary>
    public string Suffix
    {
      get { return _suffix; }
      set { _suffix = value == null ? "" : value; }
    }

    /// <summary>
    /// Returns the XML description of the Bates number settings.
    /// </summary>
    /// <returns></returns>
    internal string UpdateActivator()
    {
      // The invariant culture keeps the attribute values independent of the current culture.
      string str = string.Format(CultureInfo.InvariantCulture, "<Bates start=\"{0}\" ndigits=\"{1}\" prefix=\"{2}\" suffix=\"{3}\"/>",
        _startNumber, _numberOfDigits, _prefix, _suffix);
      return str;
    }

    /// <summary>
    /// Returns the Bates number at the given offset from the start number.
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    internal string DisposeSymbol(int i)
    {
      // PadLeft only widens, never truncates: start 1, offset 41 and 6 digits give "000042", while
      // 1234567 stays seven characters.
      string num = string.Format(CultureInfo.InvariantCulture, "{0}", _startNumber + i).PadLeft(_numberOfDigits, '0');
      return _prefix + num + _suffix;
    }

    private int _startNumber;
    private int _numberOfDigits;
    private string _prefix;
    private string _suffix;
  }
}
