/*
 * Chain lock that shields against every source and breaks once its lock count of late hits is used
 * up, playing an animation and sound before the object is destroyed 0.5 seconds later.
 */
using UnityEngine;
public class ChainObstacle : BubbleObstacle
{
    public GameObject chainAnim;

    public SpriteRenderer render;

    private int _lockCount = 1;

    public int lockCount
    {
        get { return _lockCount; }
    }

    public override bool LateTakeHit(Bubble source)
    {
        // With the starting count of 1, the first late hit brings it to 0, so the chain breaks and
        // true is returned.
        _lockCount--;
        if (_lockCount == 0)
        {
            SelfDestroy();
            return true;
        }

        return false;
    }

    public override bool Shielding(Bubble source)
    {
        return true;
    }

    public override void SelfDestroy()
    {
        render.enabled = false;
        chainAnim.SetActive(true);
        GameMain.Instance.PlaySound("chain");
        // Invoke finds SelfDestroyDelay by name, so renaming that method stops the delayed
        // destroy.
        Invoke("SelfDestroyDelay", 0.5f);
    }

    void SelfDestroyDelay()
    {
        Destroy(gameObject);
    }
}
