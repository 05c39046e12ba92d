namespace dratelor.zenralia.Common.Helper
{
  /// <summary>
  /// Holds the fixed key and vector pairs for each file type. Files written with one pair can only
  /// be read back with the same pair, so changing a pair makes existing files unreadable.
  /// </summary>
  public class SymmetricCryptoHelper
  {
    /// <summary>
    /// Encrypts a string with the key that is used by the DRATELOR - Zenralia application to encrypt the settings file
    /// </summary>
    /// <param name="plainText">The unencrypted text</param>
    /// <returns>The encrypted text</returns>
    public static string EncryptZenraliaSettings(string plainText)
    {
      // Encrypt and decrypt must pass identical key and vector strings. A new provider per call
      // keeps algorithm state from being shared between calls.
      SymmetricCryptoProvider provider = new SymmetricCryptoProvider("<SETTINGS_KEY>", "<SETTINGS_IV_16CH>");
      return provider.DoTheCrypt(plainText);
    }
    /// <summary>
    /// Decrypts a string with the key that is used by the DRATELOR - Zenralia application to encrypt the settings file
    /// </summary>
    /// <param name="cryptText">The encrypted text</param>
    /// <returns>The unencrypted text</returns>
    public static string DecryptZenraliaSettings(string cryptText)
    {
      SymmetricCryptoProvider provider = new SymmetricCryptoProvider("<SETTINGS_KEY>", "<SETTINGS_IV_16CH>");
      return provider.DoTheDecrypt(cryptText);
    }
    /// <summary>
    /// Encrypts a string with the key that is used by the DRATELOR - AutoProfiler.Logic application to encrypt the cfg file
    /// </summary>
    /// <param name="plainText">The unencrypted text</param>
    /// <returns>The encrypted text</returns>
    public static string EncryptAutoProfilerCfg(string plainText)
    {
      // Same pairing rule as the settings methods, but with the pair used for the cfg file.
      SymmetricCryptoProvider provider = new SymmetricCryptoProvider("<AUTOPROFILER_KEY>", "<AUTOPROFILER_IV>");
      return provider.DoTheCrypt(plainText);
    }
    /// <summary>
    /// Decrypts a string with the key that is used by the DRATELOR - AutoProfiler.Logic application to encrypt the cfg file
    /// </summary>
    /// <param name="cryptText">The encrypted text</param>
    /// <returns>The unencrypted text</returns>
    public static string DecryptAutoProfilerCfg(string cryptText)
    {
      SymmetricCryptoProvider provider = new SymmetricCryptoProvider("<AUTOPROFILER_KEY>", "<AUTOPROFILER_IV>");
      return provider.DoTheDecrypt(cryptText);
    }
  }
}
