/*
 * Static string helpers that split a delimited list, with options to drop empty entries, trim
 * entries and remove duplicates, and that add or remove a trailing path separator.
 */
using System;
using System.Collections.Generic;

using System.IO;

namespace Melbeno.Common.Utils
{
    public static class StringUtil
    {
        /// <summary>
        /// Splitting happens before trimming, so with bIncludeEmptyStrings false "a, ,b" trimmed
        /// still yields "a", "", "b". Duplicates are checked after trimming with case-sensitive
        /// keys, and the first occurrence wins, so "a,b,a" gives "a","b".
        /// </summary>
        public static List<string> Explode(string sList, string sDelim = ",", bool bIncludeEmptyStrings = true, bool bUniqueEntries = false, bool bTrimWhiteSpace = false)
        {
            var oDictionary = new Dictionary<string, bool>();
            var oStringList = new List<string>();

            //Split the string into a list of string.
            string[] sParts = sList.Split(new string[] { sDelim }, bIncludeEmptyStrings ? StringSplitOptions.None : StringSplitOptions.RemoveEmptyEntries);

            foreach (string sPart in sParts)
            {
                string sEntry = bTrimWhiteSpace ? sPart.Trim() : sPart;

                if (bUniqueEntries)
                {
                    if (!oDictionary.ContainsKey(sEntry))
                    {
                        oDictionary[sEntry] = true;
                        oStringList.Add(sEntry);
                    }
                }
                else
                {
                    oStringList.Add(sEntry);
                }
            }
            return oStringList;
        }

        public static string AddTrailingBackslash( string s )
        {
            // Adds at most one backslash, so "C:\dir" becomes "C:\dir\" and "C:\dir\" is returned
            // unchanged.
            if ( !s.EndsWith("\\"))
            {
                return s + "\\";
            }
            return s;
        }

        public static string DelTrailingBackslash( string s )
        {
            // Strips every trailing backslash, so "C:\dir\\" becomes "C:\dir".
            return s.TrimEnd('\\');
        }

        public static string EnsurePlatformTrailingSlash( string s )
        {
            // Either separator counts as already present, but a missing one is added as the
            // primary separator.
            if (!(s.EndsWith(Path.DirectorySeparatorChar.ToString()) || s.EndsWith(Path.AltDirectorySeparatorChar.ToString())))
            {
                return s + Path.DirectorySeparatorChar;
            }
            return s;
        }
    }
}
