/*
 * Holds one locale's key and text pairs as a serializable list and finds text by key through a
 * dictionary built on the first FindString call.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class StringLibrary
{
    public string locale = "en_us";
    public List<StringLibraryEntry> entries;

    Dictionary<StringLibraryKey, StringLibraryEntry> lookup;

    public string FindString(StringLibraryKey key)
    {
        if (lookup == null)
        {
            // The lookup is built once, so entries added to the list afterwards are not found, and
            // a duplicate key makes Dictionary.Add throw.
            lookup = new Dictionary<StringLibraryKey, StringLibraryEntry>(entries.Count);
            for (var i = 0; i < entries.Count; i++)
            {
                lookup.Add(entries[i].key, entries[i]);
            }
        }

        // A missing key logs a warning and yields an empty string.
        if (!lookup.ContainsKey(key))
        {
            UnityEngine.Debug.LogWarning("No key for " + EnumUtils.GetName<StringLibraryKey>(key) + " found in dictionary " + locale);
            return string.Empty;
        }
        return lookup[key].text;
    }
}


[Serializable]
public class StringLibraryEntry
{
    public StringLibraryKey key;
    public string text;
}
