/*
 * Obstacle that shields against every source, super powers included, and is never removed by a
 * late hit.
 */
using UnityEngine;

public class DiamondObstacle : BubbleObstacle
{
    public override bool Shielding(Bubble source)
    {
        return true;
    }

    public override bool LateTakeHit(Bubble source)
    {
        return false;
    }
}
