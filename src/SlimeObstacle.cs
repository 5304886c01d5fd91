/*
 * Obstacle that never shields and bursts on the early hit: it hides its sprite, spawns an effect
 * at its position drawn at the effect sorting order, and plays a sound.
 */
using UnityEngine;
public class SlimeObstacle : BubbleObstacle
{
    public GameObject slimeEffect;

    public SpriteRenderer render;

    public override bool Shielding(Bubble source)
    {
        return false;
    }

    public override bool EarlyTakeHit(Bubble source)
    {
        SelfDestroy();
        // Returns false after bursting, unlike the late-hit obstacles, which return true when they
        // are removed.
        return false;
    }

    public override void SelfDestroy()
    {
        render.enabled = false;
        GameObject go = Instantiate(slimeEffect);
        go.AddComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = GameView.EFFECT_SORTING_ORDER;
        go.transform.position = transform.position;
        // DestroyDelay is added to the spawned effect object.
        go.AddComponent<DestroyDelay>();
        GameMain.Instance.PlaySound("slime_bomb");
    }
}
