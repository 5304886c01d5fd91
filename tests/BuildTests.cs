/*
 * Checks that a factory-made bubble picks its sprites from its colours: one sprite for a single
 * colour, or left and right halves for two. Also checks that DestroyDelay removes its object about
 * two seconds after it is added.
 */
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class BuildTests : GameTest
{
    [Fact]
    public void FactoryBubbleShowsTheSpritesOfItsColours()
    {
        Object.Instantiate(Resources.Load<GameObject>("Factory"));
        var sole = Factory.Instance.CreateBubble().GetComponent<Bubble>();
        sole.bubbleModel = new BubbleModel { colors = new[] { BubbleModel.Color.Red } };
        sole.Build();
        Assert.Equal("ball_red", sole.GetComponentInChildren<SpriteRenderer>().sprite.name);

        // Two colours give the bubble a DualColor child with Left and Right renderers; the first
        // colour goes on the left.
        var dual = Factory.Instance.CreateBubble().GetComponent<Bubble>();
        dual.bubbleModel = new BubbleModel { colors = new[] { BubbleModel.Color.Blue, BubbleModel.Color.Green } };
        dual.Build();
        Assert.Equal("p_ball_left_blue", dual.transform.Find("DualColor(Clone)/Left").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("p_ball_right_green", dual.transform.Find("DualColor(Clone)/Right").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DestroyDelayRemovesItsObjectAfterTwoSeconds()
    {
        var effect = new GameObject("effect");
        effect.AddComponent<DestroyDelay>();
        // Still alive at 1.9 s and gone by 2.1 s, which brackets the delay.
        Host.Run(1.9f);
        Assert.True(effect != null);
        Host.Run(0.2f);
        Assert.True(effect == null);
    }
}
