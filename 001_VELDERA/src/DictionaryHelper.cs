/*
 * Adds an upsert extension for string-keyed dictionaries: it replaces an existing key's value or
 * adds the key.
 */
using System.Collections.Generic;
using UnityEngine;


public static class DictionaryHelper

{
    public static void Set_Value<T>(this Dictionary<string, T> dictionary, string key, T t)
    {
        if (dictionary.ContainsKey(key))
            dictionary[key] = t;
        else
            dictionary.Add(key, t);
    }
}
