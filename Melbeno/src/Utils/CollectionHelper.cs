/*
 * Adds a GetIndex extension that finds the zero-based position of a key in an OrderedDictionary.
 * It walks the entries in order and compares keys with object.Equals. It returns -1 when the key
 * is absent or the dictionary is empty.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Melbeno.Utils;

public static class CollectionHelper
{

    public static int GetIndex(this OrderedDictionary dict, object key)
    {

        int result = -1;

        foreach (DictionaryEntry entry in dict)
        {
            result++;

            if(object.Equals(entry.Key, key))
                return result;
        }

        return -1;
    }
}
