/*
 * Tests the data layer: the prefs helper's coins, listeners, unlocks, stars and best scores;
 * saving and reloading a level with the manifest; the bubble and level models; the number helpers;
 * and logging with the FPS display. The save test writes into the project's level folder and puts
 * it back in a finally block.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class DataTests : GameTest
{
    [Fact]
    public void PrefsTellListenersAndKeepCoinsUnlocksStarsAndScores()
    {
        string heard = null;
        System.Action<string> listener = key => heard = key;
        PrefsHelper.Instance.AddCoinssNumListener(listener);
        PrefsHelper.Instance.AddCoins(30);
        Assert.Equal(PrefsKeyDef.COINS_NUM, heard);
        // With 30 coins, a spend of 31 is refused and a spend of exactly 30 succeeds.
        Assert.False(PrefsHelper.Instance.MinusCoins(31));
        Assert.True(PrefsHelper.Instance.MinusCoins(30));
        PrefsHelper.Instance.RemoveCoinsNumListener(listener);
        heard = null;
        PrefsHelper.Instance.AddCoins(1);
        Assert.Null(heard);

        Assert.True(PrefsHelper.Instance.isLevelUnlocked(0));
        Assert.False(PrefsHelper.Instance.isLevelUnlocked(2));
        PrefsHelper.Instance.UnlockLevel(2);
        // Unlocking a lower level after a higher one does not lower the maximum, which stays 2.
        PrefsHelper.Instance.UnlockLevel(1);
        Assert.Equal(2, PrefsHelper.Instance.GetMaxUnlockedLevelId());
        Assert.True(PrefsHelper.Instance.isLevelUnlocked(2));

        // A score of 300 on level 2 earns 2 stars and unlocks level 3. The later 100 is lower and
        // does not replace the stored 300, while 600 raises the stars to 3.
        PrefsHelper.Instance.SetLevelScore(2, 300);
        Assert.Equal(2, PrefsHelper.Instance.GetLevelStarsNum(2, 0));
        Assert.Equal(3, PrefsHelper.Instance.GetMaxUnlockedLevelId());
        PrefsHelper.Instance.SetLevelScore(2, 100);
        Assert.Equal(300, PrefsHelper.Instance.GetLevelScore(2));
        Assert.Equal(2, PrefsHelper.Instance.GetLevelStarsNum(2, 0));
        PrefsHelper.Instance.SetLevelScore(2, 600);
        Assert.Equal(3, PrefsHelper.Instance.GetLevelStarsNum(2, 0));
    }

    [Fact]
    public void SavedLevelsAndManifestLoadAgain()
    {
        string project = Directory.GetCurrentDirectory();
        while (!Directory.Exists(Path.Combine(project, "Assets"))) project = Path.GetDirectoryName(project);
        string dir = Path.Combine(project, "Assets", "Resources", "Configs", "Levels");
        string manifest = File.ReadAllText(Path.Combine(dir, "manifest.asset"));
        string cwd = Directory.GetCurrentDirectory();
        // The working directory is set to the project root for the save and load calls, then
        // restored in finally.
        Directory.SetCurrentDirectory(project);
        try
        {
            // The rows make 8 cells: R, Bs, _, G~, _, RB, _, _. Cell 1 is a blue stone, cell 5 is
            // red and blue, and cell 2 is empty, which is what the asserts below read back.
            var level = TestLevel.Make(12, "R Bs _ G~", "_ RB _ _");
            level.colCount = 4;
            LevelUtils.SaveLevel(90, level);
            var lvlMan = LevelUtils.LoadLevelManifest();
            lvlMan.totalLevelsCount = 91;
            LevelUtils.SaveLevelManifest(lvlMan);
            Host.Reset();
            Assert.Equal(91, LevelUtils.GetTotalLevelsCount());
            var loaded = LevelUtils.LoadLevel(90);
            Assert.Equal(12, loaded.moves);
            Assert.Equal(4, loaded.colCount);
            Assert.Equal(new[] { 10, 20, 30 }, loaded.stars);
            Assert.Equal(new[] { BubbleModel.SpecialEffectType.Stone }, loaded.stagedBubbles[1].specialEffectTypes);
            Assert.Equal(new[] { BubbleModel.Color.Red, BubbleModel.Color.Blue }, loaded.stagedBubbles[5].colors);
            Assert.Null(loaded.stagedBubbles[2]);
        }
        finally
        {
            File.Delete(Path.Combine(dir, "90.asset"));
            File.WriteAllText(Path.Combine(dir, "manifest.asset"), manifest);
            Directory.SetCurrentDirectory(cwd);
        }
    }

    [Fact]
    public void BubbleAndLevelModels()
    {
        var model = new BubbleModel { colors = new[] { BubbleModel.Color.Red }, specialEffectTypes = new[] { BubbleModel.SpecialEffectType.None } };
        // A single colour gives a one-bit mask string. Adding Chain grows specialEffectTypes from
        // 1 to 2 entries and sets a second bit.
        Assert.Equal("4", model.ToBitMaskString());
        model.AddObstacle(BubbleModel.SpecialEffectType.Chain);
        Assert.Equal(2, model.specialEffectTypes.Length);
        Assert.Equal((1 << 2 | 1 << 8).ToString(), model.ToBitMaskString());
        Assert.False(BubbleModel.IsObstacleCombinable(BubbleModel.SpecialEffectType.Stone));
        Assert.True(BubbleModel.IsObstacleCombinable(BubbleModel.SpecialEffectType.Water));
        Assert.Equal(new Color(160f / 255, 32 / 255f, 240 / 255f), BubbleModel.ColorToUnityColor(BubbleModel.Color.Purple));
        // BubbleModel maps Random to blue, while ColorHelper, checked in GameNumbers, maps Random
        // to the same colour as Green.
        Assert.Equal(Color.blue, BubbleModel.ColorToUnityColor(BubbleModel.Color.Random));
        Assert.Empty(new BubbleModel { colors = new[] { BubbleModel.Color.Red }, specialEffectTypes = new[] { BubbleModel.SpecialEffectType.Diamond } }.Instantiate().colors);
        Assert.Null(new BubbleModel().Instantiate());

        var level = LevelModel.CreateRandomLevel(3, 5);
        Assert.Equal(15, level.stagedBubbles.Length);
        Assert.Equal(30, level.moves);
        // CreateRandomLevel(3, 5) gives 15 cells and 30 moves, and no bubble lists the same colour
        // twice.
        Assert.All(level.stagedBubbles, b => Assert.Equal(b.colors.Length, b.colors.Distinct().Count()));
        // Index 7 with width 5 is 1 * 5 + 2, so x 2 and y 1; ConvertTo1D maps it back.
        Assert.Equal(new Vector2Int(2, 1), LevelModel.ConvertTo2D(7, 5));
        Assert.Equal(7, LevelModel.ConvertTo1D(new Vector2Int(2, 1), 5));

        var drawn = RandomUtils.CreateStack(new[] { 1, 2, 3, 4 });
        // Four draws from a four-item stack return each item once, in some order, and leave the
        // stack empty.
        var all = Enumerable.Range(0, 4).Select(i => RandomUtils.RandomDrawFromStack(drawn)).OrderBy(i => i);
        Assert.Equal(new[] { 1, 2, 3, 4 }, all);
        Assert.Empty(drawn);
    }

    [Fact]
    public void GameNumbers()
    {
        Assert.Equal(-1, MathHelper.GetDropTip(4));
        Assert.Equal(0, MathHelper.GetDropTip(5));
        Assert.Equal(3, MathHelper.GetDropTip(30));
        Assert.Equal(0, MathHelper.GetEndGrade(39));
        Assert.Equal(1, MathHelper.GetEndGrade(40));
        Assert.Equal(4, MathHelper.GetEndGrade(1000));
        Assert.Equal(600, MathHelper.GetBuyCoin("3"));
        Assert.Equal(0, MathHelper.GetBuyCoin("Exit"));
        // Combinations keeps source order, so the pairs of A, B, C come out as AB, AC, BC.
        Assert.Equal(new[] { "AB", "AC", "BC" }, new[] { 'A', 'B', 'C' }.Combinations(2).Select(c => new string(c)));
        // Bouncing (1, 1) off a right-pointing normal flips only x, giving (-1, 1).
        Assert.Equal(new Vector2(-1, 1), new Vector2(1, 1).FullyBounce(Vector2.right));
        Assert.Equal(ColorHelper.ColorToUnityColor(BubbleModel.Color.Green), ColorHelper.ColorToUnityColor(BubbleModel.Color.Random));
        Assert.NotEqual(ColorHelper.GetSuperPowerColor(Bubble.SuperPower.Bomb), ColorHelper.GetSuperPowerColor(Bubble.SuperPower.Beam));
    }

    [Fact]
    public void LoggingAndTheFpsDisplay()
    {
        var stats = new GameObject("stats").AddComponent<DebugUtils.Stats>();
        stats.m_Text = stats.gameObject.AddComponent<Text>();
        stats.tprint("hello");
        DebugUtils.Logger.Print("tag", "msg");
        // tprint prefixes the object's name and Logger.Print prefixes its tag, each in the form
        // [name]: text.
        Assert.Equal(new[] { "[stats]: hello", "[tag]: msg" }, Host.Log.TakeLast(2));
        // With the logger disabled, even a plain Debug.Log is not recorded.
        DebugUtils.Logger.Enable = false;
        Debug.Log("hidden");
        DebugUtils.Logger.Enable = true;
        Assert.DoesNotContain("hidden", Host.Log);

        // Half a second of host time is enough for the display to write an FPS figure starting
        // with 6.
        Host.Run(0.5f);
        Assert.StartsWith("FPS:6", stats.m_Text.text);
    }
}
