/*
 * Water obstacle that shields against every source and is removed by any late hit: it hides its
 * sprite, plays its animation and destroys itself 0.5 seconds later.
 */
using UnityEngine;

public class WaterObstacle : BubbleObstacle
{
    public GameObject waterAnim;
    public SpriteRenderer render;

    public override bool LateTakeHit(Bubble source)
    {
        SelfDestroy();
        return true;
    }

    public override bool Shielding(Bubble source)
    {
        return true;
    }

    public override void SelfDestroy()
    {
        render.enabled = false;
        waterAnim.SetActive(true);
        // The delayed destroy depends on the method name SelfDestroyDelay.
        Invoke("SelfDestroyDelay", 0.5f);
    }

    void SelfDestroyDelay()
    {
        Destroy(gameObject);
    }
}
