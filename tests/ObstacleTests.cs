/*
 * Checks the obstacles that can sit on a bubble, using small boards built from row strings. Each
 * board test loads level 1 through Play, which replaces the layout with the given rows and 20
 * moves. It then shoots a coloured bubble or calls TakeHit directly, and steps the host so
 * destroyed objects are really gone before asserting. Has reads the bubble's obstacles list while
 * GetComponentInChildren looks for the attached component, so the tests assert both to show model
 * and view agree. The last test checks the random colours and effect rates that level 2 draws on
 * Instantiate.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class ObstacleTests : GameTest
{
    /// <summary>
    /// A level must be loaded first so a GameView exists to receive the new layout; the first
    /// argument to Make is the move count.
    /// </summary>
    static GameView Play(params string[] rows)
    {
        var view = PlayLevel(1);
        TestLevel.Play(view, TestLevel.Make(20, rows));
        return view;
    }

    static bool Has<T>(Bubble bubble) where T : BubbleObstacle
    {
        // A null obstacles list counts as having no obstacle of type T rather than throwing.
        return bubble.obstacles != null && bubble.obstacles.Any(o => o is T);
    }

    [Fact]
    public void ChainBreaksAtTheFirstHitAndTheBubblePopsAtTheNext()
    {
        // The red shot lands below the plain R at (0,0) and the R* at (0,1): the plain one pops,
        // while the R* one stays the same object and only loses its ChainObstacle in both model
        // and children.
        var view = Play("R R* _ _ _ _ _ _ _ _ B");
        var chained = view.GetBubbleAtCell(0, 1);
        Assert.NotNull(chained.GetComponentInChildren<ChainObstacle>());
        TestLevel.SetFirstColor(view, BubbleModel.Color.Red);
        TestLevel.Shoot(view.GetCellCenterWorldPosition(1, 0));
        Assert.Null(view.GetBubbleAtCell(0, 0));
        Assert.Same(chained, view.GetBubbleAtCell(0, 1));
        Assert.False(Has<ChainObstacle>(chained));
        Assert.Null(chained.GetComponentInChildren<ChainObstacle>());

        // A plain second hit now destroys it; Host.Step lets Unity's deferred Destroy finish so
        // the overloaded == null comparison sees the object as gone.
        chained.TakeHit(view.emitter.firstBubble, Bubble.SuperPower.None);
        Host.Step();
        Assert.True(chained == null);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SlimeStopsAMatchUnlessAnUnslimedBubbleTouchesTheShot()
    {
        var view = Play("R% R% _ _ _ _ _ _ R R%", "_ _ _ _ _ _ _ _ _ _ B");
        TestLevel.SetFirstColor(view, BubbleModel.Color.Red);
        // This shot touches only the two %-marked reds at (0,0) and (0,1), and neither pops.
        TestLevel.Shoot(view.GetCellCenterWorldPosition(1, 0));
        Assert.NotNull(view.GetBubbleAtCell(0, 0));
        Assert.NotNull(view.GetBubbleAtCell(1, 0));

        TestLevel.SetFirstColor(view, BubbleModel.Color.Red);
        // This shot touches the unmarked red at (0,8), and the %-marked red at (0,9) beside it
        // then pops together with it.
        TestLevel.Shoot(view.GetCellCenterWorldPosition(1, 8));
        Assert.Null(view.GetBubbleAtCell(0, 8));
        Assert.Null(view.GetBubbleAtCell(0, 9));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void StoneAndDiamondAreColourlessShieldedAndGoByDropping()
    {
        var view = Play("R R _ _ _ _ _ B B B B", "Bs _ _ _ _ _ _ B B B _", "_ _ _ _ _ _ _ Rd _ _ _");
        var stone = view.GetBubbleAtCell(1, 0);
        var diamond = view.GetBubbleAtCell(2, 7);
        // Both carry a letter in the row string, yet their models hold no colours, and the stone
        // also has no ColorBubble child.
        Assert.Empty(stone.bubbleModel.colors);
        Assert.Empty(diamond.bubbleModel.colors);
        Assert.Null(stone.GetComponentInChildren<ColorBubble>());

        // A bomb-powered hit and a plain hit leave both objects alive after a step.
        diamond.TakeHit(stone, Bubble.SuperPower.Bomb);
        stone.TakeHit(diamond, Bubble.SuperPower.None);
        Host.Step();
        Assert.True(stone != null && diamond != null);

        TestLevel.SetFirstColor(view, BubbleModel.Color.Red);
        // The red shot pops the two reds at (0,0) and (0,1); the stone hanging under them gets a
        // Rigidbody2D and leaves the board's bubble list, so it is removed only by falling.
        TestLevel.Shoot(view.GetCellCenterWorldPosition(0, 2), 0.7f);
        Assert.NotNull(stone.GetComponent<Rigidbody2D>());
        Assert.DoesNotContain(stone, TestLevel.Bubbles(view));
        Host.Run(2f);

        var bomb = view.emitter.firstBubble;
        bomb.UpgradeBubble(Bubble.SuperPower.Bomb);
        var bombed = view.GetBubbleAtCell(1, 8);
        // A StoneObstacle added at runtime does not save (1,8) from the bomb, while the diamond
        // hit in the same step survives.
        bombed.AddObstacle(typeof(StoneObstacle));
        bombed.TakeHit(bomb, Bubble.SuperPower.Bomb);
        diamond.TakeHit(bomb, Bubble.SuperPower.Bomb);
        Host.Step();
        Assert.True(bombed == null && diamond != null);
    }

    [Fact]
    public void WaterShieldsAndSpreadsAfterAShotWithoutMatch()
    {
        var view = Play("G~ G _ _ _ _ _ _ B B B", "_ _ _ _ _ _ _ _ B B B");
        var watered = view.GetBubbleAtCell(0, 0);
        TestLevel.SetFirstColor(view, BubbleModel.Color.Yellow);
        // The yellow shot matches nothing, and after it the water has spread from (0,0) to its
        // neighbour at (0,1).
        TestLevel.Shoot(view.GetCellCenterWorldPosition(1, 4));
        Assert.True(Has<WaterObstacle>(view.GetBubbleAtCell(0, 1)));
        Assert.NotNull(view.GetBubbleAtCell(0, 1).GetComponentInChildren<WaterObstacle>());

        // One hit strips the water but leaves the bubble in place.
        watered.TakeHit(view.emitter.firstBubble, Bubble.SuperPower.None);
        Host.Run(1f);
        Assert.True(watered != null);
        Assert.False(Has<WaterObstacle>(watered));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LevelRatesRandomColoursAndRandomSlimeAreDrawnOnInstantiate()
    {
        var level = LevelUtils.LoadLevel(2);
        // Seeding with 7 makes the 200 draws repeatable, so the rate bounds below cannot fail at
        // random.
        Random.InitState(7);
        int chains = 0, waters = 0, trials = 200;
        for (int i = 0; i < trials; i++)
        {
            var played = level.Instantiate();
            Assert.InRange(played.stagedBubbles.Count(b => b != null && b.specialEffectTypes.Contains(BubbleModel.SpecialEffectType.Slime)), 2, 3);
            var random = played.stagedBubbles[0];
            // Staged bubble 0 draws one or two colours, all from its own randomColors and with no
            // repeats.
            Assert.InRange(random.colors.Length, 1, 2);
            Assert.All(random.colors, c => Assert.Contains(c, level.stagedBubbles[0].randomColors));
            Assert.Equal(random.colors.Length, random.colors.Distinct().Count());
            var rated = played.stagedBubbles[11].specialEffectTypes;
            chains += rated.Count(t => t == BubbleModel.SpecialEffectType.Chain);
            waters += rated.Count(t => t == BubbleModel.SpecialEffectType.Water);
            Assert.Null(played.stagedBubbles[25]);
        }
        // Over 200 trials, Chain must come up 40 to 80 times (20–40 %) and Water 20 to 60 times
        // (10–30 %).
        Assert.InRange(chains, trials * 0.2, trials * 0.4);
        Assert.InRange(waters, trials * 0.1, trials * 0.3);

        var chained = new BubbleModel { colors = new[] { BubbleModel.Color.Red }, specialEffectTypes = new[] { BubbleModel.SpecialEffectType.Chain }, specialEffectTypesRate = new[] { 0, 0, 0, 0, 100 } };
        // The listed Chain effect is kept, and the only nonzero rate entry, 100 at index 4, always
        // appends Water after it.
        Assert.Equal(new[] { BubbleModel.SpecialEffectType.Chain, BubbleModel.SpecialEffectType.Water }, chained.Instantiate().specialEffectTypes);
    }
}
