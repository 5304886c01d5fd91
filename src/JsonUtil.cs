/*
 * Reads string fields from SimpleJSON nodes, detecting when a stored value changes and counting
 * runs of equal values across an array.
 */
using UnityEngine;
using SimpleJSON;

public class JsonUtil
{
    static public bool HasNewValue(JSONNode json, string key, ref string value)
    {
        string newValue = json[key];
        if (value != newValue)
        {
            value = newValue;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts runs, not distinct values: keys a, a, b, a give 3, because only a change from the
    /// previous element increments the count.
    /// </summary>
    static public int CountIdentity(JSONArray array, string key)
    {
        string lastKeyValue = null;
        int keyCount = 0;
        for (int i = 0; i < array.Count; i++)
        {
            string keyValue = array[i][key];
            if (lastKeyValue != keyValue)
            {
                lastKeyValue = keyValue;
                keyCount++;
            }
        }
        return keyCount;
    }
}
