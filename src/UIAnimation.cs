/*
 * Init reads the JSON into one UIAnimationFrame per track, noting its type, and records the
 * starting scale, position and alpha target before telling listeners it starts. Each Update moves
 * mTime on, capped at mDuration, applies every track and tells listeners; once the end is reached
 * it sets isEnded, tells the listeners and endListener, then removes itself. The static alpha
 * helpers let other code set alpha the same way.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One run of an animation file on its object: keyframes of scale (factors of the object's scale), position
/// (offsets from its position) or alpha. Tells the object's UIAnimationListeners and the endListener, then goes.
/// </summary>
public class UIAnimation : MonoBehaviour
{
    public const string SCALE = "scale";
    public const string POSITION = "position";
    public const string ALPHA = "alpha";

    public bool isClickAnimation;
    public System.Action<UIAnimation> endListener;

    List<string> mTypes = new List<string>();
    List<UIAnimationFrame> mFrames = new List<UIAnimationFrame>();
    float mDuration;
    float mTime;
    Vector3 mScale;
    Vector3 mPosition;
    Graphic mGraphic;
    CanvasGroup mCanvasGroup;

    public bool isEnded { get; private set; }

    // file: {"duration": s, "frames": [{"type": "scale", "component": 3, "interpolator": "linear", "frames": [t, x, y, ...]}]}
    public void Init(JSONNode json)
    {
        mDuration = json["duration"].AsFloat;
        JSONNode frames = json["frames"];
        for (int i = 0; i < frames.Count; i++)
        {
            JSONNode node = frames[i];
            float[] values = new float[node["frames"].Count];
            for (int j = 0; j < values.Length; j++)
            {
                values[j] = node["frames"][j].AsFloat;
            }
            var frame = new UIAnimationFrame();
            // The frame gets the duration in whole milliseconds: 0.5 s becomes 500.
            frame.Init(node["type"], node["component"].AsInt, values, (int)(mDuration * 1000), InterpolatorFactory.Get(node["interpolator"]));
            mTypes.Add(node["type"]);
            mFrames.Add(frame);
        }
        // Taken before any Apply, so scale values are factors and position values offsets of
        // these: a start scale of 2 with v[0] 1.5 gives 3.
        mScale = transform.localScale;
        mPosition = transform.localPosition;
        GetAlphaComponent(transform, out mGraphic, out mCanvasGroup);
        foreach (UIAnimationListener listener in GetComponents<UIAnimationListener>())
        {
            listener.OnAnimationStart(this);
        }
        // Applying time 0 here shows the first keyframe before the first Update.
        Apply();
    }

    void Update()
    {
        if (isEnded)
        {
            return;
        }
        // Capping makes the last Apply land exactly on the end keyframe.
        mTime = Mathf.Min(mTime + Time.deltaTime, mDuration);
        Apply();
        foreach (UIAnimationListener listener in GetComponents<UIAnimationListener>())
        {
            listener.OnAnimation(this);
        }
        if (mTime >= mDuration)
        {
            isEnded = true;
            foreach (UIAnimationListener listener in GetComponents<UIAnimationListener>())
            {
                listener.OnAnimationEnd(this);
            }
            if (endListener != null)
            {
                endListener(this);
            }
            // Destroy(this) removes only this component; the object stays.
            Destroy(this);
        }
    }

    void Apply()
    {
        for (int i = 0; i < mFrames.Count; i++)
        {
            float[] v = mFrames[i].Interpolate(mTime);
            // A track of any other type changes nothing.
            switch (mTypes[i])
            {
                case SCALE:
                    // Only x and y are scaled; z keeps its starting value.
                    transform.localScale = new Vector3(mScale.x * v[0], mScale.y * v[1], mScale.z);
                    break;
                case POSITION:
                    transform.localPosition = mPosition + new Vector3(v[0], v[1], 0);
                    break;
                case ALPHA:
                    ApplyAlphaToComponent(mGraphic, mCanvasGroup, v[0]);
                    break;
            }
        }
    }

    //透明度作用于 CanvasGroup，没有则作用于 Graphic
    public static void GetAlphaComponent(Transform target, out Graphic graphic, out CanvasGroup canvasGroup)
    {
        canvasGroup = target.GetComponent<CanvasGroup>();
        graphic = target.GetComponent<Graphic>();
    }

    public static void ApplyAlphaToComponent(Graphic graphic, CanvasGroup canvasGroup, float alpha)
    {
        // A CanvasGroup wins over the Graphic; with neither, alpha is left as it is.
        if (canvasGroup != null)
        {
            canvasGroup.alpha = alpha;
        }
        else if (graphic != null)
        {
            Color color = graphic.color;
            color.a = alpha;
            graphic.color = color;
        }
    }
}
