using System;

namespace cyravik.Services.Helper.SecuredContent
{
    public class HybridEncryptionResultV1
    {
        private const char _delimiter = '|';

        /// <summary>
        /// Combines the encrypted data with the IV, session key instance, and session key master into a single string for storage or transmission.
        /// </summary>
        /// <param name="encryptedData"></param>
        /// <param name="ivString"></param>
        /// <param name="encryptedSessionKeyInstance"></param>
        /// <param name="encryptedSessionKeyMaster"></param>
        /// <returns></returns>
        public static string CombineEncryptedData(string encryptedData, string ivString, string encryptedSessionKeyInstance, string encryptedSessionKeyMaster)
        {
            // No part may contain '|', or the split will not give back four parts.
            return $"{encryptedData}{_delimiter}{ivString}{_delimiter}{encryptedSessionKeyInstance}{_delimiter}{encryptedSessionKeyMaster}";
        }

        /// <summary>
        /// Splits the combined string back into its original components.
        /// </summary>
        public static Tuple<string, string, string, string> SplitCombinedEncryptedData(string combinedData)
        {
            var parts = combinedData.Split(_delimiter);
            // An empty input gives one part and throws. A '|' inside any part gives more than four
            // parts and also throws. Empty parts are accepted.
            if (parts.Length == 4)
            {
                return Tuple.Create(parts[0], parts[1], parts[2], parts[3]);
            }
            else
            {
                throw new ArgumentException("Invalid combined data format");
            }
        }
    }
}
