using UnityEngine;

/// <summary>
/// A tween on an object driven by t from 0 to 1. With damping the value overshoots its end by the amount set
/// with SetDampingValueDelta and settles back by t = 1.
/// </summary>
public abstract class TweenAnimation
{
    protected GameObject go;

    //t + a * t * (1 - t)：a 由超出比例 o 得出，使最高值为 1 + o，t = 1 时回到终点
    float mBump;

    public void Init(GameObject go, bool damping = false)
    {
        this.go = go;
        mBump = 0;
        OnInit(go, damping);
    }

    public void Animate(float t)
    {
        DoAnimation(t + mBump * t * (1 - t));
    }

    /// <param name="valueDelta">How much the value changes.</param>
    /// <param name="overshoot">How far past its end the value goes, in the same units.</param>
    protected void SetDampingValueDelta(float valueDelta, float overshoot)
    {
        float o = valueDelta == 0 ? 0 : overshoot / Mathf.Abs(valueDelta);
        mBump = o <= 0 ? 0 : 1 + 2 * o + 2 * Mathf.Sqrt(o + o * o);
    }

    protected abstract void OnInit(GameObject go, bool damping);

    protected abstract void DoAnimation(float t);
}
