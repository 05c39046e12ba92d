/*
 * Wraps SymmetricCryptoProvider with built-in key and vector constants and AES as the default
 * algorithm, so a string can be encrypted or decrypted in one call. Callers may pass their own
 * key, vector or algorithm. Each call builds a new provider instance.
 */
using System;
using System.Reflection;

namespace cyravik.AdminContract.Configuration
{
    public class SymmetricCryptoHelper
    {
        private const string CRYPTO_KEY = "<CRYPTO_KEY>";
        private const string CRYPTO_VECTOR = "<CRYPTO_VECTOR_PLACEHOLDER>";

        public static string Encrypt(string plainText, string key = CRYPTO_KEY, string vector = CRYPTO_VECTOR, SymmetricCryptoProvider.SymCryptoService service = SymmetricCryptoProvider.SymCryptoService.AES)
        {
            // The provider cuts the vector to the algorithm's IV length, so the vector is passed
            // twice over to double the characters available. An 8-character vector, for example,
            // becomes 16 characters, which covers AES's 16-byte IV.
            SymmetricCryptoProvider scp = new SymmetricCryptoProvider(service, key, vector + vector);
            return scp.DoTheCrypt(plainText);
        }
        public static string Decrypt(string cryptText, string key = CRYPTO_KEY, string vector = CRYPTO_VECTOR, SymmetricCryptoProvider.SymCryptoService service = SymmetricCryptoProvider.SymCryptoService.AES)
        {
            SymmetricCryptoProvider scp = new SymmetricCryptoProvider(service, key, vector + vector);
            return scp.DoTheDecrypt(cryptText);
        }
        /// <summary>
        /// Reads the AssemblyCompany attribute of the executing assembly and returns its Company
        /// text.
        /// </summary>
        static string AssemblyCompany()
        {
            Attribute attribute = Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute));
            return ((AssemblyCompanyAttribute)attribute).Company;
        }

        static string ExecutingAssemblyName
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Name;
            }
        }
    }
}
