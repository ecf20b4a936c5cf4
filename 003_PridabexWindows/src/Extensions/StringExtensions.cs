/*
 * Upper-cases just the first character with the current culture; null or empty text returns
 * unchanged.
 */
namespace Pridabex.Windows.Extensions
{
    public static class StringExtensions
    {
        public static string ToUpperFirstLetter(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            return char.ToUpper(text[0]) + text.Substring(1);
        }
    }
}
