/*
 * Asset holding the number of levels available to load.
 */
using UnityEngine;

public class LevelManifest : ScriptableObject
{
    public int totalLevelsCount;
}
