using System;
using System.Collections.Generic;
using System.Linq;

namespace DecoderLib
{
    /// <summary>
    /// Extension helpers for comparing dictionaries by content.
    /// </summary>
    public static class DictionaryExtend
    {
        /// <summary>
        /// Determines whether the specified dictionaries are 
        /// equal, using the dictionaries' key and value types' 
        /// default equality comparers.
        /// </summary>
        public static bool DictionaryEqual<TKey, TValue>(
            this IDictionary<TKey, TValue> first, 
            IDictionary<TKey, TValue> second)
        {
            return first.DictionaryEqual(second, null);
        }

        /// <summary>
        /// Determines whether the specified dictionaries are 
        /// equal, using the dictionaries' key's default equality
        /// comparer and the specified value comparer.
        /// </summary>
        public static bool DictionaryEqual<TKey, TValue>(
            this IDictionary<TKey, TValue> first, 
            IDictionary<TKey, TValue> second, 
            IEqualityComparer<TValue> valueComparer)
        {
            // Same reference, including both null, counts as equal before any null check.
            if (object.ReferenceEquals(first, second))
                return true;

            if ((first == null) || (second == null))
                return false;

            // Equal counts plus every key of first found in second means the key sets match, so no
            // reverse pass is needed.
            if (first.Count != second.Count)
                return false;

            // With no comparer given, values use their own Equals, e.g. the config overrides.
            valueComparer = valueComparer ?? EqualityComparer<TValue>.Default;

            foreach (var kvp in first)
            {
                TValue secondValue;
                if (!second.TryGetValue(kvp.Key, out secondValue))
                    return false;

                if (!valueComparer.Equals(kvp.Value, secondValue))
                    return false;
            }

            return true;
        }
    }
}
