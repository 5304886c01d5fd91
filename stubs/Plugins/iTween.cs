// Stand-in for the iTween tweening plugin: a component that moves its object (or tweens a value) each frame.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeOutQuad }

    bool isValue, isLocal, isBy, done;
    Vector3 startPos, endPos, moved;
    float from, to, duration, elapsed;
    EaseType ease;
    GameObject updateTarget, completeTarget;
    string onUpdate, onComplete;
    object updateParams, completeParams;
    bool hasUpdateParams, hasCompleteParams;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        // An odd trailing argument is dropped silently here; iTween's Hash logs an error and
        // returns null instead.
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, false, false); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, false, true); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, true, false); }

    public static int Count(GameObject target)
    {
        int n = 0;
        foreach (var t in target.GetComponents<iTween>()) if (t != null && !t.done) n++;
        return n;
    }

    public static void Stop(GameObject target)
    {
        foreach (var t in target.GetComponents<iTween>()) t.Halt();
    }

    void Halt()
    {
        if (done) return;
        done = true;
        Destroy(this);
    }

    /// <summary>
    /// Only Vector2 or Vector3 convert; iTween also accepts a Transform as position, which throws
    /// InvalidCastException here.
    /// </summary>
    static Vector3 Vec(object o) { return o is Vector2 v2 ? (Vector3)v2 : (Vector3)o; }

    static void Launch(GameObject target, Hashtable raw, bool isValue, bool by)
    {
        var args = new Hashtable(raw, StringComparer.OrdinalIgnoreCase);
        if (!isValue)
            foreach (var old in target.GetComponents<iTween>()) if (!old.isValue) old.Halt();

        var t = target.AddComponent<iTween>();
        t.isValue = isValue;
        t.isLocal = args["islocal"] is bool local && local;
        float distance;
        if (isValue)
        {
            t.from = Convert.ToSingle(args["from"]);
            t.to = Convert.ToSingle(args["to"]);
            distance = MathF.Abs(t.to - t.from);
        }
        else
        {
            // MoveBy moves by each frame's step from zero to the amount, so a parent moving meanwhile carries the object
            t.isBy = by;
            t.startPos = by ? Vector3.zero : t.isLocal ? target.transform.localPosition : target.transform.position;
            Vector3 v = by ? (args.Contains("amount") ? Vec(args["amount"]) : Vector3.zero)
                           : (args.Contains("position") ? Vec(args["position"]) : t.startPos);
            t.endPos = v;
            distance = Vector3.Distance(t.startPos, t.endPos);
        }

        // Keys not read in this method, such as delay or looptype, are ignored, although iTween
        // honours them.
        if (args.Contains("time")) t.duration = Convert.ToSingle(args["time"]);
        else if (args.Contains("speed"))
        {
            float speed = Convert.ToSingle(args["speed"]);
            t.duration = speed > 0 ? distance / speed : 0;
        }
        else t.duration = 1f;

        // The default ease is easeOutQuad here; iTween defaults to easeOutExpo, and its other ease
        // types do not exist in this stub.
        t.ease = args["easetype"] is EaseType ease ? ease : EaseType.easeOutQuad;

        t.onUpdate = args["onupdate"] as string;
        t.updateTarget = args["onupdatetarget"] as GameObject ?? target;
        t.hasUpdateParams = args.Contains("onupdateparams");
        t.updateParams = args["onupdateparams"];
        t.onComplete = args["oncomplete"] as string;
        t.completeTarget = args["oncompletetarget"] as GameObject ?? target;
        t.hasCompleteParams = args.Contains("oncompleteparams");
        t.completeParams = args["oncompleteparams"];
    }

    static float Ease(EaseType type, float p)
    {
        switch (type)
        {
            case EaseType.easeOutQuad: return p * (2 - p);
            default: return p;
        }
    }

    static void Send(GameObject target, string method, bool hasParam, object param)
    {
        if (string.IsNullOrEmpty(method) || target == null) return;
        if (hasParam) target.SendMessage(method, param);
        else target.SendMessage(method);
    }

    void Update()
    {
        if (done) return;
        elapsed += Time.deltaTime;
        bool last = elapsed >= duration - 1e-5f;
        float k = last ? 1f : Ease(ease, elapsed / duration);

        if (isValue)
        {
            float value = last ? to : from + (to - from) * k;
            Send(updateTarget, onUpdate, true, value);
        }
        else
        {
            Vector3 pos = last ? endPos : startPos + (endPos - startPos) * k;
            if (isBy)
            {
                Vector3 step = pos - moved;
                moved = pos;
                pos = (isLocal ? transform.localPosition : transform.position) + step;
            }
            if (isLocal) transform.localPosition = pos;
            else transform.position = pos;
            Send(updateTarget, onUpdate, hasUpdateParams, updateParams);
        }

        if (!last || done) return; // not yet at the end, or stopped by the onupdate callback
        Halt();
        Send(completeTarget, onComplete, hasCompleteParams, completeParams);
    }
}
