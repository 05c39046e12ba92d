using System.Linq;

namespace cyravik.Services.Helper.PasswordHelper
{
    /// <summary>
    /// A password is strong when it has at least the minimum length and contains a lower-case
    /// letter, a capital letter, a digit and a special character.
    /// </summary>
    public static class PasswordStrengthChecker
    {
        public static bool IsStrongPassword(string password, int minimumLength)
        {
            if (string.IsNullOrEmpty(password) || password.Length < minimumLength)
            {
                return false;
            }

            return password.Any(char.IsLower)
                   && password.Any(char.IsUpper)
                   && password.Any(char.IsDigit)
                   && password.Any(c => !char.IsLetterOrDigit(c));
        }
    }
}
