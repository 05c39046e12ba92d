/*
 * Turns text into an uppercase hex string of ciphertext and back with one .NET SymmetricAlgorithm,
 * which is AES unless a SymCryptoService picks another. The public Key and Vector strings are read
 * at each DoTheCrypt or DoTheDecrypt call. CleanKey and CleanVector fit them to the algorithm's
 * sizes, and the results are then assigned to the shared _algo.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Text.RegularExpressions;

namespace dratelor.zenralia.Common.Helper
{
  public class SymmetricCryptoProvider
  {
    /// <summary>
    /// Shared by all calls; its Key and IV are reassigned on each one, so a change to Key or Vector
    /// takes effect on the next call.
    /// </summary>
    private SymmetricAlgorithm _algo;

    public string Key;
    public string Vector;

    public enum SymCryptoService
    {
      Rijndael, RC2, TripleDES, DES, AES
    }

    public SymmetricCryptoProvider()
    {
      _algo = Aes.Create();
    }

    public SymmetricCryptoProvider(string key, string vector)
      : this()
    {
      Key = key;
      Vector = vector;
    }

    public SymmetricCryptoProvider(SymCryptoService service)
    {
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

    public SymmetricCryptoProvider(SymCryptoService service, string key, string vector)
      : this(service)
    {
      Key = key;
      Vector = vector;
    }

    private byte[] CleanKey(string key)
    {
      // legal keysize determination and padding copied by http://pal.sourceforge.net/
      if (_algo.LegalKeySizes.Length > 0)
      {
        // Walks the legal sizes from MinSize in SkipSize steps until the key fits or MaxSize is
        // reached. For AES (128 to 256 bits in steps of 64), a 20-character key is 160 bits: 128
        // is too small and 192 fits, so the key is space-padded to 24 bytes. A 40-character key
        // stops at 256 and is cut to 32 bytes.
        int lessSize = 0, moreSize = _algo.LegalKeySizes[0].MinSize;
        // key sizes are in bits
        while (key.Length * 8 > moreSize &&
                _algo.LegalKeySizes[0].SkipSize > 0 &&
                moreSize < _algo.LegalKeySizes[0].MaxSize)
        {
          lessSize = moreSize;
          moreSize += _algo.LegalKeySizes[0].SkipSize;
        }
        if (Key.Length > moreSize / 8)
        {
          return Encoding.ASCII.GetBytes(Key.Substring(0, moreSize / 8));
        }
        else
        {
          return Encoding.ASCII.GetBytes(Key.PadRight(moreSize / 8, ' '));
        }
      }
      else return Encoding.ASCII.GetBytes(Key);
    }

    private byte[] CleanVector(string vector, int length)
    {
      // Takes the first length characters as one ASCII byte each, for example 16 for AES; a Vector
      // shorter than length makes Substring throw.
      return Encoding.ASCII.GetBytes(Vector.Substring(0, length));
    }

    public string DoTheCrypt(string cleanText)
    {
      // Null or empty text, or a null or empty key, yields an empty string rather than an
      // exception.
      if (cleanText == null || Key == null || Key.Length == 0 || cleanText.Length == 0) return string.Empty;
      byte[] clearBytes = UTF8Encoding.UTF8.GetBytes(cleanText);
      MemoryStream mStream = new MemoryStream();
      _algo.Key = CleanKey(Key);
      _algo.IV = CleanVector(Vector, _algo.IV.Length);
      CryptoStream cStream = new CryptoStream(mStream, _algo.CreateEncryptor(), CryptoStreamMode.Write);
      cStream.Write(clearBytes, 0, clearBytes.Length);
      cStream.FlushFinalBlock();
      return ByteArrayToString(mStream.ToArray());
    }

    public string DoTheDecrypt(string cryptText)
    {
      if (cryptText == null || Key == null || Key.Length == 0 || cryptText.Length == 0) return string.Empty;
      byte[] cryptBytes = StringToByteArray(cryptText);
      MemoryStream mStream = new MemoryStream(cryptBytes);
      _algo.Key = CleanKey(Key);
      _algo.IV = CleanVector(Vector, _algo.IV.Length);
      CryptoStream cStream = new CryptoStream(mStream, _algo.CreateDecryptor(), CryptoStreamMode.Read);
      // The reader decodes the plaintext as UTF-8 by default, which matches the encoding
      // DoTheCrypt uses. A wrong key or corrupt input typically surfaces as an exception while
      // reading.
      StreamReader sReader = new StreamReader(cStream);
      return sReader.ReadToEnd();
    }

    private string ByteArrayToString(byte[] arrInput)
    {
      // http://stackoverflow.com/questions/311165/how-do-you-convert-byte-array-to-hexadecimal-string-and-vice-versa
      char[] lookup = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
      char[] result = new char[arrInput.Length * 2];
      for (int i = 0; i < arrInput.Length; i++)
      {
        int val = arrInput[i];
        // High nibble first, then low nibble; for example, byte 0x3C gives '3' and 'C'.
        result[i * 2] = lookup[val >> 4];
        result[i * 2 + 1] = lookup[val & 0x0F];
      }
      return new string(result);
    }

    private byte[] StringToByteArray(string s)
    {
      // http://stackoverflow.com/questions/9965950/convert-a-hex-string-back-to-a-byte-array
      s = Regex.Replace(s.ToUpper(), "[^0-9A-F]", "");
      byte[] data = new byte[s.Length / 2];
      for (int i = 0; i < s.Length; i += 2)
        data[i / 2] = byte.Parse(s.Substring(i, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
      return data;
    }
  }

}
