using System.Security.Cryptography;
using System.Text;

namespace cyravik.Services.Helper
{
    /// <summary>
    /// Random ids in base 36 (digits and upper-case letters), e.g. batch ids for the cloud gateway.
    /// </summary>
    internal static class UidHelper
    {
        private const string Base36Chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        internal static string GetBase36(int length)
        {
            var bytes = new byte[length];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            var sb = new StringBuilder(length);
            foreach (byte b in bytes)
            {
                sb.Append(Base36Chars[b % 36]);
            }
            return sb.ToString();
        }
    }
}
