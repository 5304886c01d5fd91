/*
 * Loads prefabs from Resources by path and keeps one only when keep is true; a kept prefab is
 * returned from then on, whatever keep says.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceManager
{
    static Dictionary<string, GameObject> sPrefabs = new Dictionary<string, GameObject>();

    /// <param name="keep">Keep the prefab for the next call.</param>
    public static GameObject LoadPrefab(string path, bool keep = false)
    {
        GameObject prefab;
        if (sPrefabs.TryGetValue(path, out prefab))
        {
            return prefab;
        }
        prefab = Resources.Load<GameObject>(path);
        if (keep)
        {
            sPrefabs[path] = prefab;
        }
        return prefab;
    }
}
