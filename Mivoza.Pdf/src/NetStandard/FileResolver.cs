/*
 * Returns the string in rootSession at the key's position in variableToken, or an empty string
 * when the key is missing or that position lies past rootSession's end.
 */
using System;

namespace Mivoza.Pdf.NetStandard
{
    internal partial class FileResolver
    {
        private static string[] variableToken;
        private static string[] rootSession;
        internal static string BatchBuildMenu(string key)
        {
            string result = "";
            int index = Array.IndexOf(FileResolver.variableToken, key);
            if (index >= 0 && index < rootSession.Length)
            {
                result = rootSession[index];
            }
            return result;
        }
    }
}
