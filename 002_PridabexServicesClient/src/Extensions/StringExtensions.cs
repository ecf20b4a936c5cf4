using System;
using System.Security.Cryptography;
using System.Text;

namespace Pridabex.Services.Client.Extensions
{
    internal static class StringExtensions
    {
        /// <summary>
        /// Encrypts the text with the Windows data protection of the given scope and returns it as
        /// base64.
        /// </summary>
        public static string Protect(this string text, byte[] entropy, DataProtectionScope scope)
        {
            var data = ProtectedData.Protect(Encoding.UTF8.GetBytes(text), entropy, scope);
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Reverses Protect. Text that is not base64 throws FormatException, and data protected
        /// elsewhere throws CryptographicException.
        /// </summary>
        public static string Unprotect(this string text, byte[] entropy, DataProtectionScope scope)
        {
            var data = ProtectedData.Unprotect(Convert.FromBase64String(text), entropy, scope);
            return Encoding.UTF8.GetString(data);
        }

        /// <summary>
        /// Likeness of two texts from 0 (nothing alike) to 1 (equal): one less the edit distance
        /// divided by the longer length.
        /// </summary>
        public static double SimilarityWith(this string text, string other)
        {
            text = text ?? string.Empty;
            other = other ?? string.Empty;
            int longest = Math.Max(text.Length, other.Length);
            if (longest == 0)
                return 1;

            var previous = new int[other.Length + 1];
            var current = new int[other.Length + 1];
            for (int j = 0; j <= other.Length; j++)
                previous[j] = j;

            for (int i = 1; i <= text.Length; i++)
            {
                current[0] = i;
                for (int j = 1; j <= other.Length; j++)
                {
                    int cost = text[i - 1] == other[j - 1] ? 0 : 1;
                    current[j] = Math.Min(Math.Min(current[j - 1] + 1, previous[j] + 1), previous[j - 1] + cost);
                }
                var swap = previous;
                previous = current;
                current = swap;
            }

            return 1.0 - (double)previous[other.Length] / longest;
        }
    }
}
