using System;
using System.Linq;

namespace common.Tools
{
    /// <summary>
    /// Builds a random 8-4-4-4-12 lowercase hex identifier from System.Random. It does not carry
    /// RFC 4122 version or variant bits.
    /// </summary>
    class UniqueID
    {
        /**
         * Generates a uuid similar to: 61cbca5c-3c7f-80ec-a4bd-c6a1692d6d83
         */
        public static string GenerateUniqueID()
        {
            // Created once per call and shared by all five segments, so the segments do not repeat
            // each other. Its seed is a new Guid's, so two calls in one clock tick differ too.
            Random rand = new Random(Guid.NewGuid().GetHashCode());
            string uniqueID = RandomHex(8, rand) + "-"
                + RandomHex(4, rand) + "-"
                + RandomHex(4, rand) + "-"
                + RandomHex(4, rand) + "-"
                + RandomHex(12, rand);

            Console.WriteLine("UniqueID - Generating uniqueID: " + uniqueID);

            return uniqueID;
        }

        private static string RandomHex(int length, Random rand)
        {
            const string chars = "abcdef0123456789";
            return new string(Enumerable.Repeat(chars, length)
              .Select(s => s[rand.Next(s.Length)]).ToArray());
        }
    }
}
