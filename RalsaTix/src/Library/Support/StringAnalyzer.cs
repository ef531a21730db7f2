/*
 * Whitespace check for strings.
 */
using System;

namespace RalsaTix.Library.Support
{
    public static class StringAnalyzer
    {
        public static bool HasWhiteSpace(string stringToAnalyze)
        {
            // Null counts as having whitespace, but an empty string does not; for "a b" the loop
            // returns true at index 1.
            if (stringToAnalyze is null) return true;
            for (int i = 0; i < stringToAnalyze.Length; i++)
            {
                if (char.IsWhiteSpace(stringToAnalyze[i])) return true;
            }
            return false;
        }
    }
}
