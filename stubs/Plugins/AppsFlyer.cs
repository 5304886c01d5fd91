// Stand-in for the AppsFlyer attribution SDK: the calls only log.
using UnityEngine;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key) { Debug.Log("AppsFlyer: key " + key); }

    public static void setAppID(string appId) { Debug.Log("AppsFlyer: app id " + appId); }

    public static void init(string devKey, string callbackObject)
    {
        Debug.Log("AppsFlyer: init " + devKey + " (callbacks to " + callbackObject + ")");
    }
}
