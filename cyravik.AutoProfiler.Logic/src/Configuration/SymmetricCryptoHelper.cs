using System.Security.Cryptography;
using cyravik.AutoProfiler.Logic.Configuration;

namespace cyravik.AutoProfiler.Logic.Configuration
{
  /// <summary>
  /// Static wrappers that always build an AES provider with the same key and vector. Encrypt output
  /// can therefore be read back by Decrypt.
  /// </summary>
  public class SymmetricCryptoHelper
  {
    /// <summary>
    /// encrypts a string
    /// </summary>
    /// <param name="plainText">text which should be encrypted</param>
    /// <returns>encrpted string</returns>
    public static string Encrypt(string plainText)
    {
      SymmetricCryptoProvider symCryptoProv = new SymmetricCryptoProvider("<encryption-key>", "<encryption-vector>");
      return symCryptoProv.DoTheCrypt(plainText);
    }

    /// <summary>
    /// decrypts a string
    /// </summary>
    /// <param name="cryptText">encrypted text string</param>
    /// <returns>plain text string</returns>
    public static string Decrypt(string cryptText)
    {
      SymmetricCryptoProvider symCryptoProv = new SymmetricCryptoProvider("<encryption-key>", "<encryption-vector>");
      return symCryptoProv.DoTheDecrypt(cryptText);
    }
  }
}
