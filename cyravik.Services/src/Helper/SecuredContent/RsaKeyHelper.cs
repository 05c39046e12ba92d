using System.IO;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;

namespace cyravik.Services.Helper.SecuredContent
{
    /// <summary>
    /// RSA key pairs of the secured content collections, exchanged as PEM text.
    /// </summary>
    internal static class RsaKeyHelper
    {
        private const int _keySize = 2048;

        internal static RSA GenerateRandomRSA()
        {
            // New key pairs are always 2048 bits.
            return new RSACryptoServiceProvider(_keySize);
        }

        internal static string ExportPublicKey(RSA rsa)
        {
            return WritePem(DotNetUtilities.GetRsaPublicKey(rsa));
        }

        internal static string ExportPrivateKey(RSA rsa)
        {
            return WritePem(DotNetUtilities.GetRsaKeyPair(rsa).Private);
        }

        internal static RSA ImportPublicKey(string publicKeyPem)
        {
            // PEM holding anything other than a public key makes the cast throw
            // InvalidCastException.
            RsaKeyParameters key = (RsaKeyParameters)ReadPem(publicKeyPem);
            RSA rsa = new RSACryptoServiceProvider();
            rsa.ImportParameters(DotNetUtilities.ToRSAParameters(key));
            return rsa;
        }

        internal static RSA ImportPrivateKey(string privateKeyPem)
        {
            object pem = ReadPem(privateKeyPem);
            // A traditional RSA private key PEM reads as a key pair, while PKCS#8 reads as the
            // private parameters directly. Both forms are accepted.
            RsaPrivateCrtKeyParameters key = pem is AsymmetricCipherKeyPair pair ? (RsaPrivateCrtKeyParameters)pair.Private : (RsaPrivateCrtKeyParameters)pem;
            RSA rsa = new RSACryptoServiceProvider();
            rsa.ImportParameters(DotNetUtilities.ToRSAParameters(key));
            return rsa;
        }

        private static string WritePem(object key)
        {
            using (StringWriter sw = new StringWriter())
            {
                PemWriter pw = new PemWriter(sw);
                pw.WriteObject(key);
                // Flushed so the whole PEM is in the StringWriter before its text is taken.
                pw.Writer.Flush();
                return sw.ToString();
            }
        }

        private static object ReadPem(string pem)
        {
            try
            {
                using (StringReader sr = new StringReader(pem))
                {
                    object result = new PemReader(sr).ReadObject();
                    // Text without a PEM block yields null and is reported like a parse error.
                    // Callers therefore see CryptographicException for both.
                    if (result == null) throw new CryptographicException("No key found");
                    return result;
                }
            }
            catch (IOException e)
            {
                throw new CryptographicException(e.Message, e);
            }
        }
    }
}
