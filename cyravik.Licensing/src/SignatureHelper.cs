using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace cyravik.Licensing
{
    /// <summary>
    /// Helper class for generating digital signatures and verifying them
    /// </summary>
    public class SignatureHelper
    {
        /// <summary>
        /// Verifies against the public key of the assembly this class is compiled into, so only
        /// signatures made with the matching private key file pass. An empty data or signature
        /// returns false. A signature that is not valid Base64 makes Convert throw FormatException.
        /// </summary>
        public bool VerifySignature(string data, string signature)
        {
            if (string.IsNullOrEmpty(signature) || string.IsNullOrEmpty(data))
                return false;

            // get the assembly and load the public key
            // into the verifier
            System.Reflection.Assembly assem = System.Reflection.Assembly.GetExecutingAssembly();
            RSACryptoServiceProvider verifier = EncryptionUtils.GetPublicKeyFromAssembly(assem);

            // encode the data string into a byte array
            byte[] bData = System.Text.Encoding.UTF8.GetBytes(data);

            // convert the signature string into a byte array
            byte[] bSignature = Convert.FromBase64String(signature);

            // do the verification step
            if (verifier.VerifyData(bData, new SHA1CryptoServiceProvider(), bSignature))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Signs the UTF-8 bytes of data with SHA-1 and returns Base64. The encoding, the hash and
        /// the key pair must match VerifySignature for the signature to verify.
        /// </summary>
        public string Sign(string keyFile, string data)
        {
            FileInfo fileInfo = new FileInfo(keyFile);
            if (!fileInfo.Exists)
            {
                throw new ApplicationException(string.Format("Key file {0} not found.", keyFile));
            }

            // get the private key from the snk file
            RSACryptoServiceProvider cryptoSignatures = EncryptionUtils.GetRSAFromSnkFile(keyFile);

            // Encode the data string into a byte array
            byte[] bData = System.Text.Encoding.UTF8.GetBytes(data);


            // Compute the hash and sign it
            byte[] bSignature = cryptoSignatures.SignData(bData, new SHA1CryptoServiceProvider());

            // convert the signature to a base64 string
            string signature = Convert.ToBase64String(bSignature);
            return signature;
        }
    }
}
