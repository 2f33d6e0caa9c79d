/*
 * Small string helpers: cutting to a maximum length, breaking a line at a space, and building
 * random strings.
 */
using System;
using System.Linq;

namespace common.Tools
{
    class RandomTools
    {
        public static string Truncate(string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value)) return value;
            if (value.Length > maxLength)
                return value.Substring(0, maxLength);
            else
                return value;
        }

        /// <summary>
        /// Replaces the first space at or after the middle with a newline, never checking the last
        /// character. Example: "ab cd ef" (length 8) starts at index 4 and breaks at index 5,
        /// giving "ab cd" and "ef" on two lines. Input with no such space is returned as it is.
        /// </summary>
        public static string AddNewLineToString(string content)
        {
            string returnString = content;

            for (int i = content.Length / 2; i + 1 < content.Length; i++)
            {
                if (content[i].Equals(' '))
                {
                    string firstPart = content.Substring(0, i);
                    string secondPart = content.Substring(i + 1);
                    returnString = firstPart + "\n" + secondPart;
                    break;
                }
            }

            return returnString;
        }

        public static string RandomString(int length)
        {
            Random random = new Random();
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            return new string(Enumerable.Repeat(chars, length)
              .Select(s => s[random.Next(s.Length)]).ToArray());
        }
    }
}
