/*
 * Encrypts and decrypts strings with a chosen .NET symmetric algorithm and carries the ciphertext
 * as uppercase hexadecimal text. Key and Vector are public strings set by the constructors. Each
 * DoTheCrypt or DoTheDecrypt call fits Key to a legal key size by padding or truncating, cuts
 * Vector to the IV length, then runs a CryptoStream. Null or empty input, or an empty key, returns
 * an empty string.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

namespace cyravik.AdminContract.Configuration
{
    public class SymmetricCryptoProvider
    {
        public enum SymCryptoService { Rijndael, RC2, TripleDES, DES, AES };

        /// <summary>
        /// The algorithm instance is chosen once per provider and reused; each crypt call
        /// overwrites its Key and IV.
        /// </summary>
        private SymmetricAlgorithm _algo;

        public string Key;
        public string Vector;

        /// <summary>
        /// The parameterless constructor and the key/vector constructor always use AES.
        /// </summary>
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

        /// <summary>
        /// Picks the algorithm from the enum value by calling that algorithm's Create factory.
        /// </summary>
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

        /// <summary>
        /// Steps up from the first legal MinSize by SkipSize until the size in bits covers
        /// key.Length * 8 or reaches MaxSize. It then truncates Key, or pads it with spaces, to
        /// that many bytes. For AES (128 to 256 bits, step 64), a 20-character key is 160 bits: the
        /// loop moves 128 to 192 and stops, so the key is padded to 24 bytes. A 40-character key
        /// climbs to 256 and is cut to 32 bytes. ASCII encoding turns non-ASCII characters into
        /// '?'.
        /// </summary>
        private byte[] CleanKey(string key)
        {
            if (_algo.LegalKeySizes.Length > 0)
            {
                int lessSize = 0, moreSize = _algo.LegalKeySizes[0].MinSize;
                while (key.Length * 8 > moreSize && _algo.LegalKeySizes[0].SkipSize > 0 && moreSize < _algo.LegalKeySizes[0].MaxSize)
                {
                    lessSize = moreSize;
                    moreSize = moreSize + _algo.LegalKeySizes[0].SkipSize;
                }
                if (Key.Length > moreSize / 8)
                {
                    return Encoding.ASCII.GetBytes(Key.Substring(0, (moreSize / 8)));
                }
                else
                {
                    return Encoding.ASCII.GetBytes(Key.PadRight(moreSize / 8, ' '));
                }
            }
            else
                return Encoding.ASCII.GetBytes(Key);
        }
        /// <summary>
        /// Takes the first length characters of Vector as ASCII bytes; the caller passes the
        /// algorithm's IV size, which is 16 for AES. Substring throws ArgumentOutOfRangeException
        /// when Vector is shorter than that.
        /// </summary>
        private byte[] CleanVector(string vector, int length)
        {
            return Encoding.ASCII.GetBytes(Vector.Substring(0, length));
        }
        public string DoTheCrypt(string cleanText)
        {
            if (cleanText == null || Key == null || Key.Length == 0 || cleanText.Length == 0)
                return string.Empty;

            // The plaintext is encoded as UTF-8, while the key and IV are encoded as ASCII.
            byte[] clearBytes = Encoding.UTF8.GetBytes(cleanText);
            MemoryStream ms = new MemoryStream();
            _algo.Key = CleanKey(Key);
            _algo.IV = CleanVector(Vector, _algo.IV.Length);

            CryptoStream cs = new CryptoStream(ms, _algo.CreateEncryptor(), CryptoStreamMode.Write);

            cs.Write(clearBytes, 0, clearBytes.Length);
            // FlushFinalBlock writes the last padded block. Without it, ms.ToArray would return
            // ciphertext missing its final block.
            cs.FlushFinalBlock();
            return ByteArrayToString(ms.ToArray());
        }

        public string DoTheDecrypt(string cryptText)
        {
            if (cryptText == null || Key == null || Key.Length == 0 || cryptText.Length == 0)
                return string.Empty;

            // The hex text is turned back into bytes before decrypting. StreamReader then decodes
            // the plaintext, and it reads UTF-8 by default, matching the encoding DoTheCrypt uses.
            byte[] inpBuffer = StringToByteArray(cryptText);
            MemoryStream ms = new MemoryStream(inpBuffer);
            _algo.Key = CleanKey(Key);
            _algo.IV = CleanVector(Vector, _algo.IV.Length);
            CryptoStream cs = new CryptoStream(ms, _algo.CreateDecryptor(), CryptoStreamMode.Read);

            StreamReader sr = new StreamReader(cs);
            return sr.ReadToEnd();
        }
        
        private string ByteArrayToString(byte[] arrInput)
        {
            char[] hexDigits = {
                '0', '1', '2', '3', '4', '5', '6', '7',
                '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};
            char[] outChars = new char[arrInput.Length * 2];
            for (int i = 0; i < arrInput.Length; i++)
            {
                int current_byte = arrInput[i];
                // Writes the high nibble, then the low nibble; byte 0xA7 (167), for example, gives
                // 'A' then '7'.
                outChars[i * 2] = hexDigits[current_byte >> 4];
                outChars[i * 2 + 1] = hexDigits[current_byte & 0x0F];
            }
            return new string(outChars);
        }

        private byte[] StringToByteArray(string s)
        {
            // Uppercases the text and strips every character outside 0-9 and A-F, so separators
            // and whitespace are ignored. Each remaining pair becomes one byte, so "a7-0f" becomes
            // "A70F" and then {0xA7, 0x0F}.
            s = Regex.Replace(s.ToUpper(), "[^0-9A-F]", "");
            byte[] buffer = new byte[s.Length / 2];
            for (int i = 0; i < s.Length; i += 2)
                buffer[i / 2] = byte.Parse(s.Substring(i, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            return buffer;
        }
    }
}
