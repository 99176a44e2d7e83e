using System.Text.RegularExpressions;

namespace SelveFen.UI.RfaExport
{
    public class StringWildCard
    {
        public static bool IsMatch(string input, string wildCard)
        {
            string pattern = ConvertToRegex(wildCard);
            // The pattern must match the whole input; other regex characters such as "." keep
            // their regex meaning.
            return Regex.IsMatch(input, pattern);
        }

        private static string ConvertToRegex(string input)
        {
            // A null or empty pattern is returned unchanged.
            if (string.IsNullOrEmpty(input)) return input;
            string pattern = input.Replace("?", ".");
            pattern = pattern.Replace("*", ".*");
            return "^" + pattern + "$";
        }
    }
}
