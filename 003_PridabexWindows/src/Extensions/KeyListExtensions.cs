using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace Pridabex.Windows.Extensions
{
    /// <summary>
    /// Keys typed in a burst (a barcode reader or fast typing) read back as text.
    /// </summary>
    public static class KeyListExtensions
    {
        /// <summary>
        /// True when every key is a digit or one of Return, Back and Delete.
        /// </summary>
        public static bool IsAllDigitOrControl(this IList<Key> keys)
        {
            return keys.All(k => ToChar(k).HasValue && char.IsDigit(ToChar(k).Value) || k == Key.Return || k == Key.Back || k == Key.Delete);
        }

        /// <summary>
        /// The characters of the keys, in order; keys without a character are left out.
        /// </summary>
        public static string ToText(this IList<Key> keys)
        {
            var text = new StringBuilder();
            foreach (Key key in keys)
            {
                char? c = ToChar(key);
                if (c.HasValue)
                    text.Append(c.Value);
            }
            return text.ToString();
        }

        public static string Translate(this IList<Key> keys)
        {
            return keys.ToText();
        }

        private static char? ToChar(Key key)
        {
            if (key >= Key.D0 && key <= Key.D9)
                return (char)('0' + (key - Key.D0));
            if (key >= Key.NumPad0 && key <= Key.NumPad9)
                return (char)('0' + (key - Key.NumPad0));
            if (key >= Key.A && key <= Key.Z)
                return (char)('A' + (key - Key.A));
            if (key == Key.Space)
                return ' ';
            return null;
        }
    }
}
