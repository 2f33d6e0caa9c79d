/*
 * Converts a string list to and from one comma-joined string, and bytes to and from Base64 text.
 */
using System;
using System.Collections.Generic;

namespace common.Tools
{
    public class DataConverter
    {
        public static string StringListToString(List<string> strings)
        {
            return String.Join(",", strings.ToArray());
        }

        /// <summary>
        /// An entry that contained a comma comes back as two entries, and an empty input gives a
        /// list with one empty entry.
        /// </summary>
        public static List<string> StringToStringList(string concattedString)
        {
            string[] strings = concattedString.Split(',');
            List<string> stringlist = new List<string>();
            foreach (string s in strings)
            {
                stringlist.Add(s);
            }
            return stringlist;
        }

        public static string BytesToString(byte[] bytes)
        {
            return Convert.ToBase64String(bytes);
        }

        public static byte[] StringToBytes(string str)
        {
            return Convert.FromBase64String(str);
        }
    }
}
