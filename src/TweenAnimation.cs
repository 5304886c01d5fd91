using UnityEngine;

/// <summary>
/// A tween on an object driven by t from 0 to 1. With damping the value overshoots its end by the amount set
/// with SetDampingValueDelta and settles back by t = 1.
/// </summary>
public abstract class TweenAnimation
{
    protected GameObject go;

    //超出终点的量，占变化量的比例
    float mOvershoot;

    public void Init(GameObject go, bool damping = false)
    {
        this.go = go;
        mOvershoot = 0;
        OnInit(go, damping);
    }

    public void Animate(float t)
    {
        DoAnimation(t + mOvershoot * Mathf.Sin(Mathf.PI * t) * t);
    }

    /// <param name="valueDelta">How much the value changes.</param>
    /// <param name="overshoot">How far past its end the value goes, in the same units.</param>
    protected void SetDampingValueDelta(float valueDelta, float overshoot)
    {
        mOvershoot = valueDelta == 0 ? 0 : overshoot / Mathf.Abs(valueDelta);
    }

    protected abstract void OnInit(GameObject go, bool damping);

    protected abstract void DoAnimation(float t);
}
