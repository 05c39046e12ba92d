using System;

namespace cyravik.Services.Helper.SecuredContent
{
    public class HybridEncryptionResultV2
    {
        private const char _delimiter = '|';

        /// <summary>
        /// Combines the AES encrypted data with the IV and the RSA encrypted AES key into a single string for storage or transmission.
        /// </summary>
        public static string CombineEncryptedData(string aesEncryptedData, string aesIvString, string rsaEncryptedAesKey)
        {
            // No part may contain '|', or the split will not give back three parts.
            return $"{aesEncryptedData}{_delimiter}{aesIvString}{_delimiter}{rsaEncryptedAesKey}";
        }

        /// <summary>
        /// Splits the combined string back into its original components.
        /// </summary>
        public static Tuple<string, string, string> SplitCombinedEncryptedData(string combinedData)
        {
            var parts = combinedData.Split(_delimiter);
            // Any other count throws, including for an empty input or a V1 string with four parts.
            if (parts.Length == 3)
            {
                return Tuple.Create(parts[0], parts[1], parts[2]);
            }
            else
            {
                throw new ArgumentException("Invalid combined data format for HybridEncryptionResultV2");
            }
        }
    }
}
