/*
 * Base obstacle attached to a Bubble: subclasses override the shielding, early-hit and late-hit
 * hooks and SelfDestroy, and whether it is combinable is derived from its priority.
 */
using UnityEngine;

public class BubbleObstacle : MonoBehaviour
{
    [SerializeField]
    protected int _priority;
    [SerializeField]
    protected RenderMode _renderMode;
    public Bubble bubble { get; set; }

    public int priority
    {
        get { return _priority; }
        set { _priority = value; }
    }

    public bool combinable
    {
        // A priority of 0 or below marks the obstacle as not combinable, and WaterObstacleManager
        // then refuses to spread water onto its bubble.
        get { return priority > 0; }
    }

    public RenderMode renderMode
    {
        get { return _renderMode; }
    }

    public virtual bool Shielding(Bubble source)
    {
        // Shields only against a source that has no super power.
        return source.superPower == Bubble.SuperPower.None;
    }

    public virtual bool EarlyTakeHit(Bubble source)
    {
        return false;
    }

    public virtual bool LateTakeHit(Bubble source)
    {
        return false;
    }

    public virtual void SelfDestroy()
    {
        Destroy(gameObject);
    }

    public enum RenderMode
    {
        Replace,
        Overdraw,
    }
}
