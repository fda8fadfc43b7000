/*
 * Replaces every character in a fixed set with an underscore; GetInvalidChars exposes that same
 * set.
 */
using System;
using System.Linq;

namespace DalrafenAdmin.Helpers
{
    public static class StringHelper
    {
        static readonly char[] invalidChars = { '#', '<', '>', ':', ';', '"', '*', '/', '\\', '|', '?', '=' };

        public static char[] GetInvalidChars()
        {
            return invalidChars;
        }

        public static string SwapInvalidChars(string text)
        {
            if(String.IsNullOrEmpty(text))
            {
                return text;
            }
            
            // Example: "A/B:C" becomes "A_B_C". Null or empty input is returned unchanged.
            return new string (text.Select(c=> invalidChars.Contains(c)?'_':c ).ToArray());

        }

    }
}
