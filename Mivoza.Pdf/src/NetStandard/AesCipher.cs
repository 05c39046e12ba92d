using System;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Wraps one AesCbcPkcs7Cipher, set for encryption or decryption at construction.
    /// </summary>
    internal class AesCipher
    {
        private AesCbcPkcs7Cipher cipher;

        public AesCipher(bool forEncryption, byte[] key, byte[] iv)
        {
            cipher = new AesCbcPkcs7Cipher();
            // Argument order here is iv before key.
            cipher.Init(forEncryption, iv, key);
        }
        
        internal byte[] ProcessBytes(byte[] data)
        {
            return ProcessBytes(data, 0, data.Length);
        }


        internal byte[] ProcessBytes(byte[] data, int offset, int count)
        {
            // The output size comes from GetUpdateOutputSize(count). When it is not positive, null is
            // passed as the output and returned, so callers check for null.
            int num = cipher.GetUpdateOutputSize(count);
            byte[] array = null;
            if (num > 0)
            {
                array = new byte[num];
            }
            else
            {
                num = 0;
            }
            int num2 = cipher.ProcessBytes(data, offset, count, array, 0);
            return array;
        }


        internal byte[] Finish()
        {
            // The buffer is sized by GetOutputSize(0), then trimmed to the count DoFinal
            // reports.
            byte[] array = new byte[cipher.GetOutputSize(0)];
            int num = 0;
            num = cipher.DoFinal(array, 0);
            if (num != array.Length)
            {
                byte[] array2 = new byte[num];
                System.Array.Copy(array, 0, array2, 0, num);
                return array2;
            }
            return array;
        }

        internal byte[] ProcessFinal(byte[] value)
        {
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
            {
                byte[] array = ProcessBytes(value, 0, value.Length);
                if (array != null && array.Length > 0)
                {
                    memoryStream.Write(array, 0, array.Length);
                }
                // Any exception from Finish is caught; the result then holds only the ProcessBytes
                // output.
                try
                {
                    byte[] buffer = Finish();
                    memoryStream.Write(buffer, 0, buffer.Length);
                }
                catch { }
                return memoryStream.ToArray();
            }
        }
    }
}
