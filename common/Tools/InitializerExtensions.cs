/*
 * Gives any collection of KeyValuePair a two-argument Add, so collection initializers can write {
 * key, value } pairs; a null target throws ArgumentNullException.
 */
using System;
using System.Collections.Generic;

namespace common.Tools
{
    public static class InitializerExtensions
    {
        public static void Add<T1, T2>(this ICollection<KeyValuePair<T1, T2>> target, T1 item1, T2 item2)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            target.Add(new KeyValuePair<T1, T2>(item1, item2));
        }
    }
}
