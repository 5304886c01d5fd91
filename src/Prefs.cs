/*
 * Wraps Unity's PlayerPrefs in a lazily created shared instance with typed get and set methods and
 * per-key change listeners. Each Set method writes through a stored delegate and then calls
 * OnValueChange, which calls the listeners registered for that exact key and passes them the key.
 * Listeners live only in memory, while values go to PlayerPrefs and are flushed to disk by Save.
 */
using System.Collections.Generic;
using UnityEngine;

public class Prefs
{
    private delegate T Getter<T>(string key, T defaultValue);

    private static Prefs sInstance;

    private readonly System.Action<string, int> intSetter = PlayerPrefs.SetInt;
    private readonly Getter<int> intGetter = PlayerPrefs.GetInt;

    private readonly System.Action<string, string> stringSetter = PlayerPrefs.SetString;
    private readonly Getter<string> stringGetter = PlayerPrefs.GetString;

    /// <summary>
    /// Bools are stored as ints, with true as 1 and false as 0.
    /// </summary>
    private readonly System.Action<string, bool> boolSetter = (key, value) => PlayerPrefs.SetInt(key, value ? 1 : 0);

    /// <summary>
    /// Only a stored 1 reads as true. The default is converted the same way, so a missing key
    /// returns the default unchanged.
    /// </summary>
    private readonly Getter<bool> boolGetter = (key, defaultValue) => (PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1);

    /// <summary>
    /// Maps each key to its listeners in the order they were added. The same listener can be added
    /// twice and is then called twice.
    /// </summary>
    private Dictionary<string, List<System.Action<string>>> listeners = new Dictionary<string, List<System.Action<string>>>();

    public static Prefs Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new Prefs();
            }
            return sInstance;
        }
    }

    public bool ContainsKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public void RemoveKey(string key)
    {
        // Deleting a key does not call its listeners.
        PlayerPrefs.DeleteKey(key);
    }

    public void SetInt(string key, int value)
    {
        intSetter(key, value);
        OnValueChange(key);
    }

    public int GetInt(string key, int defaultValue)
    {
        return intGetter(key, defaultValue);
    }

    public void SetBool(string key, bool value)
    {
        boolSetter(key, value);
        OnValueChange(key);
    }

    public bool GetBool(string key, bool defaultValue = false)
    {
        return boolGetter(key, defaultValue);
    }

    public string GetString(string key, string defaultValue = "")
    {
        return stringGetter(key, defaultValue);
    }

    public void SetString(string key, string value)
    {
        stringSetter(key, value);
        OnValueChange(key);
    }

    /// <summary>
    /// This runs after the value is written, so a listener that reads the key sees the new value.
    /// If a listener adds or removes a listener for the same key during this loop, the foreach
    /// throws.
    /// </summary>
    private void OnValueChange(string key)
    {
        if (listeners != null)
        {
            List<System.Action<string>> actions = null;
            if (listeners.TryGetValue(key, out actions))
            {
                foreach (var action in actions)
                {
                    action(key);
                }
            }
        }
    }

    public void AddOnValueChangeListener(string key, System.Action<string> listener)
    {
        List<System.Action<string>> actions = null;
        if (!listeners.TryGetValue(key, out actions))
        {
            actions = new List<System.Action<string>>();
            actions.Add(listener);
            listeners.Add(key, actions);
        }
        else
        {
            actions.Add(listener);
            listeners[key] = actions;
        }
        
    }

    public void RemoveOnValueChangeListener(string key, System.Action<string> listener)
    {
        List<System.Action<string>> actions = null;
        if (listeners.TryGetValue(key, out actions))
        {
            // Only the first matching occurrence is removed. The key stays in the map even when
            // its list becomes empty.
            actions.Remove(listener);
            listeners[key] = actions;
        }
    }

    public void Save()
    {
        PlayerPrefs.Save();
    }
}
