using System.Text.RegularExpressions;

namespace Utilities
{
    public static class StringHelper
    {
        /// <summary>
        /// The first whole number in the text, or 0: "第15话" gives 15.
        /// </summary>
        public static int GetNumber(this string text)
        {
            Match match = Regex.Match(text ?? string.Empty, "[0-9]+");
            int number;
            return match.Success && int.TryParse(match.Value, out number) ? number : 0;
        }

        /// <summary>
        /// Removes the quotes around a value, also a lone one: "'a.jpg" gives "a.jpg".
        /// </summary>
        public static string TakeOffQuote(string text)
        {
            return text.Trim().Trim('\'', '"');
        }
    }
}
