/*
 * Loads level and manifest assets from Resources, and writes them back as JSON text files under
 * the project's Resources folder. A missing manifest yields a new one holding zero levels.
 */
using UnityEngine;

public class LevelUtils
{
    private const string LEVEL_DIR = "Assets/Resources/Configs/Levels/";
	private const string LOAD_LEVEL_DIR = "Configs/Levels/";
    
    public static int GetTotalLevelsCount()
    {
		LevelManifest lvlMan = LoadLevelManifest ();
		if (lvlMan != null) {
			return lvlMan.totalLevelsCount;
		}
		return 0;
    }

    public static LevelModel LoadLevel(int levelId)
    {
        LevelModel lvl = Resources.Load<LevelModel>(LOAD_LEVEL_DIR + levelId);
		if (lvl != null) {
			if (lvl.stagedBubbles != null) {
				for (int i = 0; i < lvl.stagedBubbles.Length; i++) {
					if (lvl.stagedBubbles [i] != null) {
						// Cells without colors become null, so LevelModel.Instantiate leaves them
						// empty.
						lvl.stagedBubbles [i] = lvl.stagedBubbles [i].colors == null 
							|| lvl.stagedBubbles [i].colors.Length == 0 ? null : lvl.stagedBubbles [i];
					}
				}
			}
		}
        return lvl;
    }

    public static void SaveLevel(int levelId, LevelModel model)
    {
        CreateOrReplaceAsset(model, LEVEL_DIR + levelId + ".asset");
    }

    public static LevelManifest LoadLevelManifest()
    {
        LevelManifest manifest = Resources.Load<LevelManifest>("Configs/Levels/manifest");
		if (manifest == null) {
			manifest = ScriptableObject.CreateInstance<LevelManifest>(); 
			manifest.totalLevelsCount = 0;
		}
        return manifest;
    }

    public static void SaveLevelManifest(LevelManifest manifest)
    {
        CreateOrReplaceAsset(manifest, LEVEL_DIR + "manifest.asset");
    }

    /// <summary>
    /// File.WriteAllText replaces any existing file, and the relative path resolves against the
    /// process's working directory.
    /// </summary>
    public static T CreateOrReplaceAsset<T>(T asset, string path) where T : ScriptableObject
    {
        // Substring(1) drops ToJson's opening brace so a type field naming the class comes first
        // in the same object; for example, {"moves":30} becomes {"type": "LevelModel",
        // "moves":30}.
        System.IO.File.WriteAllText(path, "{\"type\": \"" + typeof(T).Name + "\", " + JsonUtility.ToJson(asset).Substring(1));
        return asset;
    }
}
