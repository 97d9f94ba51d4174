/*
 * String helpers for building file paths and for collapsing separator characters, built on Path
 * and string splitting.
 */
using System;
using System.IO;

namespace Melbeno.Utils.Extensions.String
{
    public static class StringExtension
    {
        /// <summary>
        /// Trims every trailing separator and then adds one, so "C:\a\\" and "C:\a" both become
        /// "C:\a\", and an empty string becomes just the separator.
        /// </summary>
        public static string AppendDirectorySeparator(this string source)
        {
            return $"{source.TrimEnd(Path.DirectorySeparatorChar)}{Path.DirectorySeparatorChar}";
        }

        public static string TrimEndDirectorySeparator(this string source)
        {
            return source.TrimEnd(Path.DirectorySeparatorChar);
        }

        public static string MakePathWithCombine(this string source, string subPath)
        {
            return Path.Combine(source, subPath);
        }

        /// <summary>
        /// Splitting on any of the separators and dropping empty entries collapses runs into one
        /// newVal and removes leading and trailing separators, so "a,,b," with ',' and ";" gives
        /// "a;b".
        /// </summary>
        public static string Replace(this string s, char[] separators, string newVal)
        {
            string[] temp = s.Split(
                separators,
                System.StringSplitOptions.RemoveEmptyEntries);
            return string.Join(newVal, temp);
        }
    }
}
