/*
 * Adds a UIAnimation component to a UI object and initialises it from a named JSON resource,
 * parsing each file once and caching the parsed tree by name; the click-animation check scans
 * every UIAnimation on the object.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Plays the animation files of Layers/Animation on a UI object.
/// </summary>
public class UIAnimationManager
{
    static Dictionary<string, JSONNode> sFiles = new Dictionary<string, JSONNode>();

    public static UIAnimation StartAnimation(string file, Transform target)
    {
        JSONNode json;
        if (!sFiles.TryGetValue(file, out json))
        {
            json = JSON.Parse(Resources.Load<TextAsset>(ResourceDef.ANIM_DIR + file).text);
            sFiles[file] = json;
        }
        // Each call adds a new component, so animations stack on one object rather than replacing
        // each other.
        UIAnimation anim = target.gameObject.AddComponent<UIAnimation>();
        anim.Init(json);
        return anim;
    }

    public static bool IsAnimatingClick(Transform target)
    {
        foreach (UIAnimation anim in target.GetComponents<UIAnimation>())
        {
            if (anim.isClickAnimation && !anim.isEnded)
            {
                return true;
            }
        }
        return false;
    }
}
