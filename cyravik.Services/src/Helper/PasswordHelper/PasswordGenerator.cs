using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace cyravik.Services.Helper.PasswordHelper
{
    /// <summary>
    /// Generates random passwords with a length between the given minimum and maximum and at least
    /// the given number of lower-case letters, capital letters, digits and special characters.
    /// </summary>
    public class PasswordGenerator
    {
        private const string AlphabetCharacters = "abcdefghijkmnopqrstuvwxyz";
        private const string CapitalLetters = "ABCDEFGHJKLMNPQRSTUVWXYZ";
        private const string DecimalDigits = "23456789";
        private const string SpecialChars = "!#$%&*+-=?@_";

        private readonly int _minimumLength;
        private readonly int _maximumLength;
        private readonly int _minimumAlphabetCharacters;
        private readonly int _minimumCapitalLetters;
        private readonly int _minimumDecimalDigits;
        private readonly int _minimumSpecialChars;

        public PasswordGenerator(int minimumLengthPassword, int maximumLengthPassword, int minimumAlphabetCharacters = 0,
            int minimumCapitalLetters = 0, int minimumDecimalDigits = 0, int minimumSpecialChars = 0)
        {
            _minimumLength = minimumLengthPassword;
            // A maximum below the minimum is raised to the minimum.
            _maximumLength = Math.Max(minimumLengthPassword, maximumLengthPassword);
            _minimumAlphabetCharacters = minimumAlphabetCharacters;
            _minimumCapitalLetters = minimumCapitalLetters;
            _minimumDecimalDigits = minimumDecimalDigits;
            _minimumSpecialChars = minimumSpecialChars;
        }

        public string Generate()
        {
            using (var rng = RandomNumberGenerator.Create())
            {
                var required = _minimumAlphabetCharacters + _minimumCapitalLetters + _minimumDecimalDigits + _minimumSpecialChars;
                // The length is random in [min, max] but never below the sum of the required
                // counts. For example, min 8, max 10 and minimums 3+3+3+3 always give 12.
                var length = Math.Max(required, _minimumLength + Next(rng, _maximumLength - _minimumLength + 1));

                var chars = new List<char>();
                Add(chars, rng, AlphabetCharacters, _minimumAlphabetCharacters);
                Add(chars, rng, CapitalLetters, _minimumCapitalLetters);
                Add(chars, rng, DecimalDigits, _minimumDecimalDigits);
                Add(chars, rng, SpecialChars, _minimumSpecialChars);

                // The rest comes from letters and digits of both cases.
                Add(chars, rng, AlphabetCharacters + CapitalLetters + DecimalDigits, length - chars.Count);

                // Shuffle so the required characters are not always in front.
                for (int i = chars.Count - 1; i > 0; i--)
                {
                    // Fisher-Yates: j is drawn from [0, i], so every order is reachable.
                    int j = Next(rng, i + 1);
                    var tmp = chars[i];
                    chars[i] = chars[j];
                    chars[j] = tmp;
                }
                return new string(chars.ToArray());
            }
        }

        private static void Add(List<char> chars, RandomNumberGenerator rng, string pool, int count)
        {
            // A zero or negative count adds nothing.
            for (int i = 0; i < count; i++)
            {
                chars.Add(pool[Next(rng, pool.Length)]);
            }
        }

        private static int Next(RandomNumberGenerator rng, int exclusiveMax)
        {
            // Ranges of 0 or 1 return 0 without using the generator. This happens when the minimum
            // and maximum lengths are equal.
            if (exclusiveMax <= 1) return 0;
            var bytes = new byte[4];
            rng.GetBytes(bytes);
            return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)exclusiveMax);
        }
    }
}
