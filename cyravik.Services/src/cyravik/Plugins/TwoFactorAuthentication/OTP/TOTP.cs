using System;

namespace cyravik.Plugins.TwoFactorAuthentication.OTP
{
    /// <summary>
    /// Time-based one-time passwords (RFC 6238): the HOTP of the number of 30-second steps since
    /// 1970-01-01 UTC.
    /// </summary>
    public static class TOTP
    {
        private const int TimeStepSeconds = 30;

        private static long CurrentTimeStep()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds / TimeStepSeconds;
        }

        /// <summary>
        /// The otpauth URI an authenticator app reads from the QR code: the account, the secret in
        /// Base32 (without padding) and the issuer.
        /// </summary>
        public static string GenerateQRCodeValue(string secret, string accountName, string issuer)
        {
            string base32Secret = new Base32Encoder().Encode(System.Text.Encoding.ASCII.GetBytes(secret)).TrimEnd('=');
            return string.Format("otpauth://totp/{0}:{1}?secret={2}&issuer={0}",
                Uri.EscapeDataString(issuer ?? string.Empty), Uri.EscapeDataString(accountName ?? string.Empty), base32Secret);
        }

        public static string GeneratePassword(string secret)
        {
            return HOTP.GeneratePassword(secret, CurrentTimeStep());
        }

        /// <summary>
        /// True when the password is the one of the current step or of up to window steps before
        /// or after it (clock drift between server and device).
        /// </summary>
        public static bool IsValid(string secret, string password, int window)
        {
            if (string.IsNullOrEmpty(secret) || string.IsNullOrEmpty(password))
            {
                return false;
            }
            long step = CurrentTimeStep();
            for (long i = step - window; i <= step + window; i++)
            {
                if (HOTP.GeneratePassword(secret, i, password.Length) == password)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
