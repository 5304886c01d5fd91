/*
 * Obstacle that keeps the base shielding and is never cleared by a late hit.
 */
using UnityEngine;

public class StoneObstacle : BubbleObstacle
{
    public override bool LateTakeHit(Bubble source)
    {
        return false;
    }
}
