using System;

namespace AdministratorConsole.Core
{
    public static class StringExtensions
    {
        /// <summary>
        /// Replaces only the first occurrence of <paramref name="search"/>; the text is returned
        /// unchanged when it does not occur.
        /// </summary>
        public static string ReplaceFirst(this string text, string search, string replace)
        {
            int pos = text.IndexOf(search, StringComparison.Ordinal);
            if (pos < 0)
            {
                return text;
            }
            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }
    }
}
