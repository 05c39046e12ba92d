using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace cyravik.AutoProfiler.Logic.Configuration
{
  /// <summary>
  /// Wraps one SymmetricAlgorithm. Key and Vector are kept as strings and turned into ASCII bytes
  /// on every call. Encrypted output is upper-case hex.
  /// </summary>
  public class SymmetricCryptoProvider
  {
    private SymmetricAlgorithm _algo;
    public String Key;
    public String Vector;

    /// <summary>
    /// initializes the crypto provider with AES as default symmetric crypto service
    /// </summary>
    public SymmetricCryptoProvider()
    {
      _algo = Aes.Create();
    }

    /// <summary>
    /// initializes the crypto provider with AES as default symmetric crypto service
    /// </summary>
    /// <param name="key">private key used for encryption or decryption</param>
    /// <param name="vector">private vector used for encryption or decryption</param>
    public SymmetricCryptoProvider(String key, String vector)
      : this()
    {
      this.Key = key;
      this.Vector = vector;
    }

    /// <summary>
    /// inits the crypto provider for a specified symmetric crypto service
    /// </summary>
    /// <param name="service">used crypto service</param>
    public SymmetricCryptoProvider(SymCryptoService service)
    {
      // Any value outside these cases leaves _algo null.
      switch (service)
      {
        case SymCryptoService.AES:
          _algo = Aes.Create();
          break;
        case SymCryptoService.Rijndael:
          _algo = Rijndael.Create();
          break;
        case SymCryptoService.TripleDES:
          _algo = TripleDES.Create();
          break;
        case SymCryptoService.DES:
          _algo = DES.Create();
          break;
        case SymCryptoService.RC2:
          _algo = RC2.Create();
          break;
      }
    }

    /// <summary>
    /// initializes the crypto provider for a specified symmetric crypto service 
    /// and a specific key and vector 
    /// </summary>
    /// <param name="service">used crypto service</param>
    /// <param name="key">private key used for encryption or decryption</param>
    /// <param name="vector">private vector used for encryption or decryption</param>
    public SymmetricCryptoProvider(SymCryptoService service, String key, String vector)
      : this(service)
    {
      this.Key = key;
      this.Vector = vector;
    }

    /// <summary>
    /// "cleans" the encryption key
    /// </summary>
    /// <param name="key">private encryption key</param>
    /// <returns>special adjusted encryption key</returns>
    private byte[] CleanKey(String key)
    {
      // Fits the key to the first legal size range. For AES (128–256 bits, step 64), a
      // 20-character key is padded with spaces to 24 bytes, and a 40-character key is cut to 32.
      // Non-ASCII characters become '?'.
      if (_algo.LegalKeySizes.Length > 0)
      {
        int lowerLenth = 0;
        int higherLength = _algo.LegalKeySizes[0].MinSize;
        // Steps up from the minimum size until the key's bit length fits or the maximum is
        // reached.
        while (key.Length * 8 > higherLength
              && _algo.LegalKeySizes[0].SkipSize > 0
              && higherLength < _algo.LegalKeySizes[0].MaxSize)
        {
          lowerLenth = higherLength;
          higherLength += _algo.LegalKeySizes[0].SkipSize;
        }
        // Key is longer than needed
        if (this.Key.Length > higherLength / 8)
        {
          return Encoding.ASCII.GetBytes(this.Key.Substring(0, higherLength / 8));
        }
        // Key must be padded
        else
        {
          return Encoding.ASCII.GetBytes(this.Key.PadRight(higherLength / 8, ' '));
        }
      }
      else
      {
        return Encoding.ASCII.GetBytes(this.Key);
      }
    }

    /// <summary>
    /// "cleans" the encryption/ decryption vector
    /// </summary>
    /// <param name="vector">encryption/ decryption vector</param>
    /// <param name="length">required length for this vector</param>
    /// <returns>special adjusted vector</returns>
    private byte[] CleanVector(String vector, int length)
    {
      // Takes the first length characters, so Vector must be at least that long (16 for AES) or
      // Substring throws.
      return Encoding.ASCII.GetBytes(this.Vector.Substring(0, length));
    }

    /// <summary>
    /// encrypts a string
    /// </summary>
    /// <param name="cleanText">plain and clean string</param>
    /// <returns>encrypted string</returns>
    public String DoTheCrypt(String cleanText)
    {
      // Null or empty text, or a missing key, yields an empty string instead of an exception. An
      // empty plaintext thus round-trips to empty.
      if (cleanText == null
        || this.Key == null || this.Key.Length == 0 || cleanText.Length == 0)
        return string.Empty;
      byte[] cleanBytes = Encoding.UTF8.GetBytes(cleanText);
      MemoryStream memStreamEncrypt = new MemoryStream();
      // Key and IV are set on every call because the algorithm instance is reused. A change to Key
      // or Vector takes effect on the next call.
      this._algo.Key = CleanKey(this.Key);
      this._algo.IV = CleanVector(this.Vector, this._algo.IV.Length);
      CryptoStream cStreamEncrypt = new CryptoStream(memStreamEncrypt, this._algo.CreateEncryptor(), CryptoStreamMode.Write);
      cStreamEncrypt.Write(cleanBytes, 0, cleanBytes.Length);
      // Writes the padded final block. Without it the last block would be missing from the output.
      cStreamEncrypt.FlushFinalBlock();
      return this.ByteArrayToString(memStreamEncrypt.ToArray());
    }

    /// <summary>
    /// decrypts a string
    /// </summary>
    /// <param name="cryptText">encrypted text</param>
    /// <returns>decrypted plain and clean text</returns>
    public String DoTheDecrypt(String cryptText)
    {
      if (cryptText == null || this.Key == null || this.Key.Length == 0 || cryptText.Length == 0)
        return string.Empty;

      // Any non-hex characters in the input are ignored.
      byte[] cryptBytes = this.StringToByteArray(cryptText);
      MemoryStream memStreamDecrypt = new MemoryStream(cryptBytes);
      _algo.Key = this.CleanKey(this.Key);
      _algo.IV = this.CleanVector(this.Vector, this._algo.IV.Length);
      CryptoStream cStreamDecrypt = new CryptoStream(memStreamDecrypt, this._algo.CreateDecryptor(), CryptoStreamMode.Read);
      // StreamReader defaults to UTF-8, matching the encoding used when encrypting.
      StreamReader sReader = new StreamReader(cStreamDecrypt);
      return sReader.ReadToEnd();
    }

    #region utility methods
    /// <summary>
    /// converts a byte[] to a string
    /// </summary>
    /// <param name="arrInput">byte[] to be converted</param>
    /// <returns>converted hex string</returns>
    private String ByteArrayToString(byte[] arrInput)
    {
      char[] arrHex = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
      int x, i;
      char[] charOut;
      String output;

      // Each byte becomes two upper-case hex digits, e.g. 0x3F gives "3F", so output length is
      // twice the input.
      charOut = new Char[arrInput.Length * 2];
      for (i = 0; i < arrInput.Length; i++)
      {
        x = arrInput[i];
        charOut[i * 2] = arrHex[x >> 4];
        x &= 0x0f;
        charOut[(i * 2) + 1] = arrHex[x];
      }
      output = new String(charOut);
      return output;
    }

    /// <summary>
    /// converts a hex string to a byte[]
    /// </summary>
    /// <param name="s">hex string to be converted</param>
    /// <returns>converted byte</returns>
    private byte[] StringToByteArray(string s)
    {
      // After upper-casing, separators are dropped, e.g. "3f-a0" gives bytes 0x3F, 0xA0. An odd
      // digit count makes the last Substring throw.
      s = System.Text.RegularExpressions.Regex.Replace(s.ToUpper(), "[^0-9A-F]", "");
      byte[] b = new byte[s.Length / 2];
      for (int i = 0; i < s.Length; i += 2)
        b[i / 2] = byte.Parse(s.Substring(i, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
      return b;
    }
    #endregion

    public enum SymCryptoService
    {
      Rijndael,
      RC2,
      TripleDES,
      DES,
      AES
    };
  }
}
