/*
 * Plays whole games of levels 0 and 1 through the test host: loading, aiming with pointer
 * commands, shooting, matching, dropping bubbles, winning and going back to the map. Tests either
 * play the level's own layout or replace it with TestLevel.Make rows. They then assert on the
 * GameView, its emitter, UI texts found by object name, and saved progress read through
 * PrefsHelper. Host.Run and Host.Step advance time so animations and deferred destroys finish
 * before each check, and most tests end by requiring Host.Errors to be empty.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class PlayTests : GameTest
{
    [Fact]
    public void LevelLoadsOntoTheBoardWithTheEmitterReady()
    {
        var view = PlayLevel(0);
        var bubbles = TestLevel.Bubbles(view);
        // Level 0 places 15 bubbles; each shows a "ball_" sprite, sits on the Bubbles layer and
        // has a collider radius of 0.47.
        Assert.Equal(15, bubbles.Count);
        Assert.All(bubbles, b => Assert.StartsWith("ball_", b.GetComponentInChildren<SpriteRenderer>().sprite.name));
        Assert.All(bubbles, b => Assert.Equal(LayerMask.NameToLayer("Bubbles"), b.gameObject.layer));
        Assert.Equal(0.47f, bubbles[0].collider.radius);
        Assert.Equal(view.viewportTop, view.board.transform.position.y, 3);
        Assert.Contains(view.emitter.firstBubble.bubbleModel.colors[0], view.stagingColors);
        Assert.NotNull(view.emitter.secondBubble);
        Assert.Equal("20", GameObject.Find("Moves").GetComponent<Text>().text);
        // The first star's x is 100 / (int)(600 / 0.9) * 381; 600 / 0.9 is 666.67, cast to 666, so
        // x is about 57.21, compared to two decimals.
        Assert.Equal(100f / (int)(600 / 0.9f) * 381, GameScoreManager.Instance.stars[0].anchoredPosition.x, 2);
        Assert.Null(Find<GameInfoDialog>());
        Assert.True(view.emitter.guideFinger.gameObject.activeSelf);
        Assert.Empty(Host.Errors);

        // Thirty random models drawn from the staging colours must between them use every staging
        // colour at least once.
        var loaded = Enumerable.Range(0, 30).Select(i => BubbleModel.CreateRandomBubbleModel(view.stagingColors).colors[0]);
        Assert.Equal(view.stagingColors.Length, loaded.Distinct().Count());
    }

    [Fact]
    public void MissingLevelIsMadeAtRandom()
    {
        var view = PlayLevel(0);
        view.ClearBubbles();
        // Playing level 500 on a cleared view still builds a board, down to busy row 17.
        view.PlayLevel(500);
        Assert.Equal(17, view.lastBusyRow);
    }

    [Fact]
    public void AimingShowsTheTipLineBouncingOffTheWall()
    {
        var view = PlayLevel(1);
        var tipLine = view.emitter.tipLine;
        // Commands take screen pixels; the trailing comments give the matching world points.
        Command("down 240 440"); // world (-3, -5.2)
        Command("wait 0.02");
        Assert.True(tipLine.gameObject.activeSelf);
        // Only points with a sorting order above -110 count as shown. One of them past x -4.3 and
        // a last one back right of -4 prove the line bounced off the left wall.
        var shown = view.emitter.tipLinePoints.Where(p => p.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder > -110).ToList();
        Assert.Contains(shown, p => p.transform.position.x < -4.3f);
        Assert.True(shown.Last().transform.position.x > -4f);

        // Aiming this flat hides the tip line, and the release that follows leaves a bubble on the
        // emitter.
        Command("move 40 260"); // world (-5, -7): too flat to aim
        Assert.False(tipLine.gameObject.activeSelf);
        Command("up");
        Assert.NotNull(view.emitter.firstBubble);

        var first = view.emitter.firstBubble;
        // A press that starts high and is dragged to the aim point does shoot: the bubble travels
        // left of -0.5 and the move count falls from 25 to 24.
        Command("down 300 1500");
        Command("move 240 440");
        Command("up");
        Command("wait 0.1");
        Assert.True(first.transform.position.x < -0.5f);
        Assert.Equal(24, view.emitter.bubbleCount);
    }

    [Fact]
    public void TouchesOnDialogsAndOnTheGamesButtonsShootNothing()
    {
        var view = PlayLevel(1);
        var first = view.emitter.firstBubble;
        Click("PauseButton");
        // While the pause dialog is open, a tap on the board shoots nothing.
        TestLevel.Shoot(view.GetCellCenterWorldPosition(3, 5));
        Assert.Same(first, view.emitter.firstBubble);
        Click("Exit");
        // After Exit, a tap on the pause button's pixel still shoots nothing and the count stays
        // 25; only the later tap on the board spends a move.
        Host.Tap(new Vector2(80, 1820)); // the PauseButton's pixel
        Host.Run(1f);
        Assert.Same(first, view.emitter.firstBubble);
        Assert.Equal(25, view.emitter.bubbleCount);
        TestLevel.Shoot(view.GetCellCenterWorldPosition(3, 5));
        Assert.Equal(24, view.emitter.bubbleCount);
    }

    [Fact]
    public void RipplingBubbleStaysOnItsCellWhileTheBoardMoves()
    {
        var view = PlayLevel(1);
        var bubble = TestLevel.Bubbles(view)[0];
        var cell = bubble.transform.localPosition;
        // The bubble is pushed, the board is moved mid-ripple, and the bubble must end at the same
        // position relative to the board.
        bubble.GetComponent<RippleEffector>().AddForce(Vector2.up);
        Host.Step();
        Host.Step();
        view.board.transform.position += new Vector3(0, 1f, 0);
        Host.Run(0.5f);
        Assert.True(cell == bubble.transform.localPosition, cell + " " + bubble.transform.localPosition);
    }

    [Fact]
    public void ShotMatchingTwoPopsThemAndScores()
    {
        var view = PlayLevel(1);
        TestLevel.Play(view, TestLevel.Make(20, "R R _ _ R R _ _ _ R R"));
        var target = view.GetBubbleAtCell(0, 4);
        // The shot joins the pair at columns 4 and 5, so three reds pop: six bubbles less two
        // leaves four, the score is the hit score for 3, and the moves drop from 20 to 19.
        TestLevel.Shoot(target.transform.position);
        Assert.Equal(4, TestLevel.Bubbles(view).Count);
        Assert.Null(view.GetBubbleAtCell(0, 4));
        Assert.Equal(MathHelper.GetScoreByHit(3), GameScoreManager.Instance.CurrentScore);
        Assert.Equal("19", GameObject.Find("Moves").GetComponent<Text>().text);
        Assert.NotNull(view.emitter.firstBubble);
        Assert.Empty(Host.Errors);

        var shot = view.emitter.firstBubble;
        // Placing the next shot by hand at (0,2) and calling ColorMatched pops it together with
        // the red at (0,1), and a new bubble is loaded afterwards.
        shot.transform.position = view.GetCellCenterWorldPosition(0, 2);
        shot.ColorMatched();
        Host.Run(1f);
        Assert.True(shot == null);
        Assert.Null(view.GetBubbleAtCell(0, 1));
        Assert.NotNull(view.emitter.firstBubble);
    }

    [Fact]
    public void PoppingWhatHoldsBubblesDropsThemWithATip()
    {
        var view = PlayLevel(1);
        var hanging = "B _ _ _ _ _ _ _ _ _ _";
        // Five rows each hold one blue in column 0, hanging under the red at (0,0). Popping the
        // three reds leaves them unsupported, so all five get a Rigidbody2D and only the two
        // greens stay on the board. The score adds the hit score for 3 to the drop score for 5.
        TestLevel.Play(view, TestLevel.Make(20, "R R _ _ _ _ _ _ _ G G", hanging, hanging, hanging, hanging, hanging));
        var held = Enumerable.Range(1, 5).Select(r => view.GetBubbleAtCell(r, 0)).ToList();
        TestLevel.SetFirstColor(view, BubbleModel.Color.Red);
        TestLevel.Shoot(view.GetCellCenterWorldPosition(1, 1), 0.7f);
        Assert.Null(view.GetBubbleAtCell(0, 0));
        Assert.All(held, b => Assert.True(b != null && b.GetComponent<Rigidbody2D>() != null));
        Assert.Equal(2, TestLevel.Bubbles(view).Count);
        Assert.Equal(MathHelper.GetScoreByHit(3) + MathHelper.GetScoreByDrop(5), GameScoreManager.Instance.CurrentScore);
        Assert.Equal("Good! 5 dropped", Find<DropTipDialog>().tipText.text);
        Assert.Equal(5, view.emitter.dropBubbleCount);
        // Five seconds lets the dropped bubbles fall and be destroyed.
        Host.Run(5f);
        Assert.All(held, b => Assert.True(b == null));
    }

    [Fact]
    public void ShotAtTheSideWallBouncesOff()
    {
        var view = PlayLevel(1);
        TestLevel.Play(view, TestLevel.Make(20, "B B B B B B B B B B B"));
        var shot = view.emitter.firstBubble.transform;
        // Screen converts the world point to a pixel for the tap.
        Host.Tap(Screen(new Vector3(-3f, -4.2f)));
        float minX = 0, lastX = 0;
        // The loop follows the shot for up to 60 frames and stops early once Unity reports it
        // destroyed. minX is where it met the wall, -4.93, and a last x right of -4 shows it came
        // back.
        for (int i = 0; i < 60 && shot != null; i++, Host.Step())
        {
            lastX = shot.position.x;
            minX = Mathf.Min(minX, lastX);
        }
        Assert.Equal(-4.93f, minX, 2);
        Assert.True(lastX > -4f);
    }

    [Fact]
    public void SwapButtonExchangesTheFirstAndSecondBubble()
    {
        var view = PlayLevel(1);
        var first = view.emitter.firstBubble;
        var second = view.emitter.secondBubble;
        Host.Click("SwapButton");
        Host.Run(1f);
        Assert.Same(second, view.emitter.firstBubble);
        Assert.Same(first, view.emitter.secondBubble);
        // The bubble that became first has been moved onto the emitter's x.
        Assert.Equal(view.emitter.transform.position.x, second.transform.position.x, 3);
    }

    [Fact]
    public void ClearingTheBoardWinsTheLevel()
    {
        var view = PlayLevel(0);
        // Four moves and one pair. The shot pops three and empties the board, leaving 3 moves, so
        // the final score is the hit score for 3 plus the remain score for 3.
        TestLevel.Play(view, TestLevel.Make(4, "_ _ _ _ R R _ _ _ _ _"));
        TestLevel.Shoot(view.GetBubbleAtCell(0, 4).transform.position, 3f);
        var complete = Find<CompleteWindow>();
        Assert.NotNull(complete);
        int score = MathHelper.GetScoreByHit(3) + MathHelper.GetScoreByRemain(3);
        Assert.Equal(score.ToString(), complete.scoreText.text);
        Assert.Equal(score, PrefsHelper.Instance.GetLevelScore(0));
        Assert.Equal(1, PrefsHelper.Instance.GetMaxUnlockedLevelId());
        // The 10 coins match the levelGold[0] of 10 read at start.
        Assert.Equal("Get 10 Coins", Find<LevelRewardDialog>().content.text);
        Assert.Equal(10, PrefsHelper.Instance.GetCoins());
        Host.Run(1f);

        // Next moves on to level 1 in the same GameView, which shows level 1's own layout.
        Click("Next");
        Assert.Equal(1, PrefsHelper.Instance.GetCurrentLevelId());
        Assert.Same(view, Find<GameView>());
        Assert.Equal(LevelUtils.LoadLevel(1).stagedBubbles.Count(b => b != null), TestLevel.Bubbles(view).Count);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void CompleteWindowHomeGoesToTheMapWithTheNextLevelOpen()
    {
        var view = PlayLevel(0);
        // The single move wins the level, so Home leads to the map with Level2's button showing
        // the unlocked sprite.
        TestLevel.Play(view, TestLevel.Make(1, "_ _ _ _ R R _ _ _ _ _"));
        TestLevel.Shoot(view.GetBubbleAtCell(0, 4).transform.position, 3f);
        Host.Run(1f);
        Click("Home");
        Assert.NotNull(Find<MapLayer>());
        Assert.Equal("level_unlocked", GameObject.Find("Level2").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void PassButtonAndTestLevelKey()
    {
        StartGame();
        // A test_level value makes the Level1 button load level 3 instead, and the key is deleted
        // once used.
        PlayerPrefs.SetInt("test_level", 3);
        Click("Level1");
        Host.Run(4f);
        Assert.False(PlayerPrefs.HasKey("test_level"));
        Assert.Equal(LevelUtils.LoadLevel(3).stagedBubbles.Count(b => b != null), TestLevel.Bubbles(Find<GameView>()).Count);

        // The pass button records a score of 1 for level 0, advances the current level to 1 and
        // replaces the game with the map.
        Click("pass");
        Assert.Equal(1, PrefsHelper.Instance.GetLevelScore(0));
        Assert.Equal(1, PrefsHelper.Instance.GetCurrentLevelId());
        Assert.NotNull(Find<MapLayer>());
        Assert.Null(Find<GameView>());
    }
}
