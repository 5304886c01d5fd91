/*
 * Extension methods that route a MonoBehaviour's log messages to the debug logger, defaulting the
 * tag to the object's name.
 */
using UnityEngine;


public static class MonoBehaviourEx
{
    public static void tprint(this MonoBehaviour mb, string tag, string msg)
    {
        DebugUtils.Logger.Print(tag, msg);
    }

    public static void tprint(this MonoBehaviour mb, string msg)
    {
        DebugUtils.Logger.Print(mb.name, msg);
    }
}
