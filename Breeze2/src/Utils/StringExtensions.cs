using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Breeze2.Utils
{
    public static class StringExtensions
    {
        public static string Sanitise(this string s)
        {
            return s == null ? null : RemoveNewlines(s);
        }

        public static string RemoveNewlines(this string s)
        {
            return Regex.Replace(s, @"\t|\n|\r|\u0085", m => "");
        }

        public static string CamelCaseEnumToHighSnakeString(this object value)
        {
            var name = Enum.GetName(value.GetType(), value);
            return CamelToHighSnake(name);
        }

        /// <summary>
        ///     Convert camelCaseStrings to high-snake-strings
        /// </summary>
        /// <param name="s">The string to be processed</param>
        /// <returns>The processed string, now containing some snake.</returns>
        public static string CamelToHighSnake(string s)
        {
            // take apart the string into its component words
            string[] words = System.Text.RegularExpressions.Regex.Split(s, "([A-Z][a-z]*)");

            // concatenate them with a high-snake as delimiter
            return string.Join("-", words.Where(v => !string.IsNullOrEmpty(v))).ToLower();
        }

        public static string RemoveMailTo(this string s)
        {
            var mailto = "mailto:";
            if (s.StartsWith(mailto))
            {
                return s.Substring(mailto.Length);
            }

            return s;
        }
    }
}
