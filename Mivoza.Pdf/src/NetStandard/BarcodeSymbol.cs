/*
 * Holds two helpers. ReedSolomonEncoder computes Reed–Solomon check values over a Galois field
 * given by its size and primitive polynomial, using log and antilog tables built on each call.
 * BarcodeSymbol is the pattern record the 1D symbol tables store: a character, a numeric value
 * used by checksums, and alternating bar and space widths. PostalBarcodeSymbol changes only how a
 * pattern's width is counted.
 */
namespace Mivoza.Pdf.NetStandard
{
  internal class ReedSolomonEncoder
  {

    protected ReedSolomonEncoder()
    {

    }

    /// <summary>
    /// Multiplies by adding logs modulo fieldSize − 1 and looking the sum up in exp; a zero operand
    /// returns 0 first, since zero has no logarithm.
    /// </summary>
    private static int GaloisMultiply(int first, int second, int[] log, int[] exp, int fieldSize)
    {
      if (first == 0 || second == 0)
      {
        return 0;
      }
      return exp[(log[first] + log[second]) % (fieldSize - 1)];
    }

    /// <summary>
    /// Encodes the whole array.
    /// </summary>
    public static byte[] DisconnectSelection(byte[] data, int eccLength, int fieldSize, int primitive)
    {
      return DisconnectSelection(data,data.Length, eccLength, fieldSize, primitive);
    }

    /// <summary>
    /// Builds the antilog table by repeated doubling; a value that reaches fieldSize is reduced by
    /// XOR with primitive. For example, doubling 128 with fieldSize 256 gives 256, which is
    /// reduced. log is filled as the inverse of exp.
    /// </summary>
    public static byte[] DisconnectSelection(byte[] data, int dataLength, int eccLength, int fieldSize, int primitive)
    {
      var intgflog = new int[fieldSize];
      var intgfexp = new int[fieldSize];
      // log[0] is never read by GaloisMultiply, because a zero operand returns before the lookup.
      intgflog[0] = 1 - fieldSize;
      intgfexp[0] = 1;
      var c = 1;
      for (; c < fieldSize; c++)
      {
        intgfexp[c] = intgfexp[c - 1] * 2;
        if (intgfexp[c] >= fieldSize)
        {
          intgfexp[c] = intgfexp[c] ^ primitive;
        }
        intgflog[intgfexp[c]] = c;
      }
      var ecgenpoly = new int[eccLength + 1];
      ecgenpoly[0] = 1;
      c = 1;
      for (; c <= eccLength; c++)
      {
        ecgenpoly[c] = 0;
      }
      c = 1;
      // Each pass multiplies the generator by (x + exp[c]); field addition is XOR. This gives the
      // product over c = 1 to eccLength.
      for (; c <= eccLength; c++)
      {
        ecgenpoly[c] = ecgenpoly[c - 1];
        var i = c - 1;
        for (; i >= 1; i--)
        {
          ecgenpoly[i] = ecgenpoly[i - 1] ^
                    GaloisMultiply(ecgenpoly[i], intgfexp[c], intgflog, intgfexp, fieldSize);
        }
        ecgenpoly[0] = GaloisMultiply(ecgenpoly[0], intgfexp[c], intgflog, intgfexp, fieldSize);
      }
      // A shift register: each data item XORs with ecc[0] to form the feedback, then every entry
      // shifts down and mixes in a generator coefficient. The loop writes only the first eccLength
      // entries; the last one stays 0.
      var ecc = new byte[eccLength + 1];
      c = 0;
      for (; c < dataLength; c++)
      {
        var gfm = ecc[0] ^ data[c];
        var i = 0;
        for (; i < eccLength; i++)
        {
          ecc[i] = (byte)(ecc[i + 1] ^ GaloisMultiply(gfm, ecgenpoly[eccLength - i - 1], intgflog, intgfexp, fieldSize));
        }
      }
      return ecc;
    }

    /// <summary>
    /// The same algorithm with short values, for field elements wider than a byte.
    /// </summary>
    public static short[] DisconnectSelection(short[] data, int dataLength, int eccLength, int fieldSize, int primitive)
    {
      var intgflog = new int[fieldSize];
      var intgfexp = new int[fieldSize];
      intgflog[0] = 1 - fieldSize;
      intgfexp[0] = 1;
      var c = 1;
      for (; c < fieldSize; c++)
      {
        intgfexp[c] = intgfexp[c - 1] * 2;
        if (intgfexp[c] >= fieldSize)
        {
          intgfexp[c] = intgfexp[c] ^ primitive;
        }
        intgflog[intgfexp[c]] = c;
      }
      var ecgenpoly = new int[eccLength + 1];
      ecgenpoly[0] = 1;
      c = 1;
      for (; c <= eccLength; c++)
      {
        ecgenpoly[c] = 0;
      }
      c = 1;
      for (; c <= eccLength; c++)
      {
        ecgenpoly[c] = ecgenpoly[c - 1];
        var i = c - 1;
        for (; i >= 1; i--)
        {
          ecgenpoly[i] = ecgenpoly[i - 1] ^
                    GaloisMultiply(ecgenpoly[i], intgfexp[c], intgflog, intgfexp, fieldSize);
        }
        ecgenpoly[0] = GaloisMultiply(ecgenpoly[0], intgfexp[c], intgflog, intgfexp, fieldSize);
      }
      var ecc = new short[eccLength + 1];
      c = 0;
      for (; c < dataLength; c++)
      {
        var gfm = ecc[0] ^ data[c];
        var i = 0;
        for (; i < eccLength; i++)
        {
          ecc[i] = (short)(ecc[i + 1] ^ GaloisMultiply(gfm, ecgenpoly[eccLength - i - 1], intgflog, intgfexp, fieldSize));
        }
      }
      return ecc;
    }
  }

  /// <summary>
  /// Describes the bar pattern of a barcode symbol.
  /// </summary>
  internal class BarcodeSymbol
  {
    protected char variableToken;

    protected int rootSession;

    protected byte[] userDataLength;

    internal BarcodeSymbol()
    {
      
    }

    internal BarcodeSymbol(char symbol, int symbolValue, byte[] widths)
    {
      this.variableToken = symbol;
      this.rootSession = symbolValue;
      this.userDataLength = widths;
    }

    /// <summary>
    /// Gets or sets the symbol character.
    /// </summary>
    internal char Symbol
    {
      get { return variableToken; }
      set { variableToken = value; }
    }

    /// <summary>
    /// Gets or sets the symbol value.
    /// </summary>
    internal int SymbolValue
    {
      get { return rootSession; }
      set { rootSession = value; }
    }

    /// <summary>
    /// Gets or sets the widths of the bars and spaces.
    /// </summary>
    internal byte[] Widths
    {
      get { return userDataLength; }
      set { userDataLength = value; }
    }

    /// <summary>
    /// Returns the pattern width in modules, or 0 when Widths is null. With ratio 1 it sums the
    /// widths. Otherwise each width above 1 counts as ratio and each other width as 1. Example {1,
    /// 2, 1}: ratio 1 gives 4, and ratio 2.5 gives 1 + 2.5 + 1 = 4.5.
    /// </summary>
    internal virtual double GetWidth(double ratio)
    {
      double temp = 0;
      double rest = 1;
      if (userDataLength != null)
      {
        if (ratio == 1)
        {
          for (var i = 0; i < userDataLength.Length; i++)
          {
            temp += userDataLength[i];
          }
        }
        else
        {
          for (var i = 0; i < userDataLength.Length; i++)
          {
            if (userDataLength[i] > 1)
            {
              temp += ratio*rest;
            }
            else
            {
              temp += rest;
            }
          }
        }
      }
      return temp;
    }
  }

  internal class PostalBarcodeSymbol : BarcodeSymbol
  {

    internal PostalBarcodeSymbol()
    {
    }

    // ReSharper disable once TooManyDependencies
    internal PostalBarcodeSymbol(char symbol, int symbolValue, byte[] widths) : base(symbol, symbolValue, widths)
    {
    }

    /// <summary>
    /// Ignores ratio and the width values: n entries count one unit each, plus one between each
    /// pair, giving 2n − 1. For example, 5 entries give 9, and null gives 0.
    /// </summary>
    internal override double GetWidth(double ratio)
    {
      double temp = 0;
      if (userDataLength != null)
      {
        temp = 2*userDataLength.Length - 1;
      }
      return temp;
    }
  }
}
