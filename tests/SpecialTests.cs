/*
 * Covers the bomb and beam powers, buying them and extra moves with coins, and the offers shown
 * when moves run low or run out. PlayBlock loads level 1 and replaces it with four copies of
 * BLOCK, 44 bubbles in all, plus an optional fifth row and a move count. Stock counts are written
 * to Prefs before the view is built so the emitter starts with them. Shots are aimed with
 * TouchDown and TouchUp on screen points, so the aim-time helpers (bomb range, beam marks) can be
 * checked between the two.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class SpecialTests : GameTest
{
    /// <summary>
    /// Eleven bubbles per row; four rows of it give the 44 counted in the bomb test.
    /// </summary>
    const string BLOCK = "B G B G B G B G B G B";

    static GameView PlayBlock(string moreRows = null, int moves = 20)
    {
        var view = PlayLevel(1);
        var rows = Enumerable.Repeat(BLOCK, 4).ToList();
        if (moreRows != null) rows.Add(moreRows);
        TestLevel.Play(view, TestLevel.Make(moves, rows.ToArray()));
        return view;
    }

    [Fact]
    public void BombFromStockBlastsTwoRingsAroundWhereItStops()
    {
        // With one bomb in stock, the button moves it onto the first bubble, shown by its sprite
        // and the attached Bomb clone, and leaves BombCount at 0.
        Prefs.Instance.SetInt(PrefsKeyDef.BOMB_COUNT, 1);
        var view = PlayBlock();
        Host.Click("BombButton");
        Host.Run(1f);
        var bomb = view.emitter.firstBubble;
        Assert.Equal(Bubble.SuperPower.Bomb, bomb.superPower);
        Assert.Equal("bomb", bomb.GetComponentInChildren<SpecialBubble>().GetComponent<SpriteRenderer>().sprite.name);
        Assert.NotNull(bomb.transform.Find("Bomb(Clone)"));
        Assert.Equal(0, view.emitter.BombCount);

        // Aims straight up from the emitter's x to world y 5; the two steps let the bomb range
        // appear while the touch is held.
        Host.TouchDown(Screen(new Vector3(view.emitter.transform.position.x, 5)));
        Host.Step();
        Host.Step();
        Assert.True(view.emitter.bombRange.gameObject.activeSelf);
        Host.TouchUp();
        Host.Run(2f);
        // it stops under row 3 at x = 0: the first ring holds two bubbles of row 3, the second five more
        Assert.Equal(44 - 7, TestLevel.Bubbles(view).Count);
        // Row 2 loses columns 4–6 and row 3 loses 3–6, seven bubbles in all; the score counts
        // those seven plus the bomb as 8 hits.
        Assert.Equal(new[] { 4, 5, 6 }, Enumerable.Range(0, 11).Where(c => view.GetBubbleAtCell(2, c) == null));
        Assert.Equal(new[] { 3, 4, 5, 6 }, Enumerable.Range(0, 11).Where(c => view.GetBubbleAtCell(3, c) == null));
        Assert.True(view.shakeAnim.GetCurrentAnimatorStateInfo(0).IsName("Shake"));
        Assert.Equal(MathHelper.GetScoreByHit(7 + 1), GameScoreManager.Instance.CurrentScore);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BombGoesBackToStockAndFullBarGivesOne()
    {
        Prefs.Instance.SetInt(PrefsKeyDef.BOMB_COUNT, 1);
        var view = PlayBlock();
        Host.Click("BombButton");
        Host.Run(1f);
        // A second click takes the bomb back off the bubble and returns it to stock.
        Host.Click("BombButton");
        Host.Run(1f);
        Assert.Equal(Bubble.SuperPower.None, view.emitter.firstBubble.superPower);
        Assert.Equal(1, view.emitter.BombCount);

        Prefs.Instance.SetInt(PrefsKeyDef.BOMB_COUNT, 0);
        view.emitter.BombCount = 0;
        // With no stock, filling the energy to its total still lets the button arm a bomb, and
        // afterwards dropBubbleCount reads 0.
        view.emitter.UpdateBombEnergy(GameView.EnergyBomb_TotalCount);
        Host.Click("BombButton");
        Host.Run(1f);
        Assert.Equal(Bubble.SuperPower.Bomb, view.emitter.firstBubble.superPower);
        Assert.Equal(0, view.emitter.dropBubbleCount);
    }

    [Fact]
    public void BeamMarksAndStrikesEveryBubbleOnItsLine()
    {
        Prefs.Instance.SetInt(PrefsKeyDef.BEAM_COUNT, 1);
        var view = PlayBlock();
        Host.Click("BeamButton");
        Host.Run(1f);
        Assert.Equal(Bubble.SuperPower.Beam, view.emitter.firstBubble.superPower);
        Assert.NotNull(view.emitter.firstBubble.transform.Find("LaserStand(Clone)"));

        var target = new Vector3(view.emitter.transform.position.x, 5);
        Host.TouchDown(Screen(target));
        Host.Step();
        Host.Step();
        // The marks are collected while the touch is still held; a straight shot up through the
        // block gives at least four.
        var marks = BeamTipController.Instance.GetComponentsInChildren<SpriteRenderer>();
        Assert.True(marks.Length >= 4);
        Host.TouchUp();
        Host.Step();
        int before = TestLevel.Bubbles(view).Count;
        // Nothing is removed within 0.1 s of release. By 0.4 s exactly as many bubbles as there
        // were marks are gone.
        Host.Run(0.1f);
        Assert.Equal(before, TestLevel.Bubbles(view).Count);
        Host.Run(0.3f);
        Assert.Equal(before - marks.Length, TestLevel.Bubbles(view).Count);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BuyingABombPaysWithCoinsAndTooFewCoinsBuyNothing()
    {
        var view = PlayBlock();
        // With no stock and no coins, the button opens the buy dialog at a price of 10, and Buy
        // only shows a tip.
        Host.Click("BombButton");
        Host.Run(0.5f);
        var dialog = Find<BubbleBuyDialog>();
        Assert.Equal("Explodes nearby bubbles", dialog.content.text);
        Assert.Equal("10", dialog.price.text);
        Click("Buy");
        Assert.Equal("Not enough coins", dialog.tip.text);
        Assert.Equal(Bubble.SuperPower.None, view.emitter.firstBubble.superPower);

        // With 25 coins, Buy spends 10, leaving 15, closes the dialog and arms the bomb.
        PrefsHelper.Instance.AddCoins(25);
        Click("Buy");
        Host.Run(1f);
        Assert.Null(Find<BubbleBuyDialog>());
        Assert.Equal(15, PrefsHelper.Instance.GetCoins());
        Assert.Equal(Bubble.SuperPower.Bomb, view.emitter.firstBubble.superPower);

        Host.Click("BeamButton");
        Host.Run(0.5f);
        Assert.Equal("Blasts everything in its way", Find<BubbleBuyDialog>().content.text);
        // Video shows the not-ready message when no ad is available.
        Click("Video");
        Assert.Equal("Ads not ready", Find<RewardDialog>().m_Info.text);
    }

    [Fact]
    public void TenMovesLeftShowsTheTipAndTheOfferOfTenMore()
    {
        // Eleven moves; the shot at (3,0) leaves 10, which brings up the tip.
        var view = PlayBlock("_ _ _ _ _ _ _ _ _ _ R", 11);
        TestLevel.Shoot(view.GetCellCenterWorldPosition(3, 0), 0.2f);
        Assert.Equal("10 moves left", Find<DropTipDialog>().tipText.text);
        Assert.True(Find<DropTipDialog>().tipText.gameObject.activeInHierarchy);
        Host.Run(2f);
        // Exactly 13 coins pay for the offer: coins fall to 0 and the moves go from 10 to 20.
        PrefsHelper.Instance.AddCoins(13);
        Click("BuyButton");
        Assert.Equal("Get +10 extra moves", Find<BubbleBuyDialog>().content.text);
        Click("Buy");
        Assert.Equal(20, view.emitter.bubbleCount);
        Assert.Equal(0, PrefsHelper.Instance.GetCoins());
    }

    [Fact]
    public void OutOfMovesOffersFiveMovesAndABeamThenPlayGoesOn()
    {
        // One move and a yellow shot that matches nothing use up every move, so the offer opens.
        var view = PlayBlock("_ _ _ _ _ _ _ _ _ _ R", 1);
        TestLevel.SetFirstColor(view, BubbleModel.Color.Yellow);
        TestLevel.Shoot(view.GetCellCenterWorldPosition(3, 0));
        var offer = Find<BubbleBuyDialog>();
        Assert.Equal("Get 5 extra moves\n+ free Beam", offer.content.text);
        PrefsHelper.Instance.AddCoins(15);
        // With 15 coins the purchase gives 5 moves and fills the beam energy to its total.
        Click("Buy");
        Host.Run(3f);
        Assert.Equal(5, view.emitter.bubbleCount);
        Assert.Equal(GameView.EnergyBeam_TotalCount, view.emitter.beamBubbleCount);
        Assert.NotNull(view.emitter.firstBubble);
        Assert.NotNull(view.emitter.secondBubble);
        // Each of the five bought moves is shot with no offer showing; once they are spent, the
        // offer comes back.
        for (int move = 5; move > 0; move--)
        {
            Assert.Null(Find<BubbleBuyDialog>());
            TestLevel.SetFirstColor(view, BubbleModel.Color.Yellow);
            TestLevel.Shoot(new Vector3(-5f, -2f));
        }
        Assert.NotNull(Find<BubbleBuyDialog>());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LostLevelOffersNoTenMovesThatCouldNotBeShot()
    {
        // A miss with 11 moves leaves 10 and shows the buy button. Setting the count to 1 and
        // missing again runs out the moves.
        var view = PlayBlock("_ _ _ _ _ _ _ _ _ _ R", 11);
        TestLevel.SetFirstColor(view, BubbleModel.Color.Yellow);
        TestLevel.Shoot(view.GetCellCenterWorldPosition(3, 0));
        Assert.True(BuyNormalBubbleTip.Instance.buyBtn.gameObject.activeSelf);
        view.emitter.bubbleCount = 1;
        TestLevel.SetFirstColor(view, BubbleModel.Color.Purple);
        TestLevel.Shoot(view.GetCellCenterWorldPosition(3, 0));
        // Closing both dialogs does not lead to RestartGame, and the buy button can no longer be
        // clicked (Host.Click reports false), so the 100 coins stay.
        Click("Exit");
        Click("Exit");
        Host.Run(0.5f);
        Assert.Null(Find<RestartGame>());
        PrefsHelper.Instance.AddCoins(100);
        Assert.False(Host.Click("BuyButton"));
        Assert.Equal(100, PrefsHelper.Instance.GetCoins());
    }

    [Fact]
    public void ClosingTheLostLevelsOfferAsksToRestart()
    {
        var view = PlayBlock("_ _ _ _ _ _ _ _ _ _ R", 1);
        TestLevel.SetFirstColor(view, BubbleModel.Color.Yellow);
        TestLevel.Shoot(view.GetCellCenterWorldPosition(3, 0));
        // With one move spent, closing the offer shows RestartGame. Restart reloads level 1's own
        // layout behind the GameInfoDialog.
        Click("Exit");
        Assert.NotNull(Find<RestartGame>());
        Click("Restart");
        Host.Run(1f);
        Assert.NotNull(Find<GameInfoDialog>());
        Assert.Equal(LevelUtils.LoadLevel(1).stagedBubbles.Count(b => b != null), TestLevel.Bubbles(view).Count);
        Assert.Empty(Host.Errors);
    }
}
