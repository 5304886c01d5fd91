/*
 * Starts the game from its first scene and checks the map screen. It covers the tables and
 * services set up at start, the coin display, where the level map scrolls, dragging it, its
 * buttons and dialogs, the daily reward and entering a level. When a test needs saved state, it
 * writes Prefs before StartGame. Host.Reset followed by Program.RegisterScenes gives a second
 * fresh start within one test. Map scroll is read as content.anchoredPosition.y, expected at
 * -(firstLevelY + n * levelSpacing) for level index n.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartReadsTablesInitialisesServicesAndShowsTheMap()
    {
        StartGame();
        // Seven daily rewards, 10 coins for level 0 and four levels, matching the four level
        // buttons asserted below.
        Assert.Equal(7, GameDataManager.instance.dailyReward.Count);
        Assert.Equal(10, GameDataManager.instance.levelGold[0]);
        Assert.Equal(4, GameDataManager.instance.total_levels_count);
        Assert.True(CommonCode.IAPManager.Instance.Initialized);
        Assert.Contains("GameAnalytics: initialize", Host.Log);
        Assert.Contains(Host.Log, l => l.StartsWith("AppsFlyer: init"));
        Assert.NotNull(Camera.main.GetComponent<CameraAdjust>());
        Assert.NotNull(GameObject.FindWithTag("MainCanvas").GetComponent<CanvasScaler>());
        Assert.NotNull(Find<MapLayer>());
        Assert.Equal(new[] { "Level1", "Level2", "Level3", "Level4" },
            Find<MapScrollRectController>().content.GetComponentsInChildren<Button>().Select(b => b.name));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void CoinsDisplayFollowsTheCoinsKey()
    {
        StartGame();
        PrefsHelper.Instance.AddCoins(35);
        Assert.Equal("35", Find<CoinsController>().m_CoinsNumText.text);
    }

    [Fact]
    public void MapScrollsToTheMaxUnlockedLevelWithinTheOpenGrade()
    {
        PrefsHelper.Instance.UnlockLevel(3);
        StartGame();
        var map = Find<MapScrollRectController>();
        // With index 3 unlocked, the map opens scrolled to level index 3.
        Assert.Equal(-(map.firstLevelY + 3 * map.levelSpacing), map.content.anchoredPosition.y, 2);
        // Asking for level 35 is held at limitValues[0], and the end image stays hidden.
        map.GoToLevel(35, false);
        Assert.Equal(map.limitValues[0], map.content.anchoredPosition.y, 2);
        Assert.False(Find<MapLayer>().endImage.GetComponent<Image>().enabled);

        Host.Reset();
        Program.RegisterScenes();
        // After a fresh start with 170 unlocked, the map scrolls to index 170 and shows the end
        // image at y -324.
        PrefsHelper.Instance.UnlockLevel(170);
        StartGame();
        map = Find<MapScrollRectController>();
        Assert.Equal(-(map.firstLevelY + 170 * map.levelSpacing), map.content.anchoredPosition.y, 2);
        Assert.True(Find<MapLayer>().endImage.GetComponent<Image>().enabled);
        Assert.Equal(-324, Find<MapLayer>().endImage.anchoredPosition.y);
    }

    [Fact]
    public void MapShownAgainScrollsToTheCurrentLevel()
    {
        PrefsHelper.Instance.UnlockLevel(1);
        PrefsHelper.Instance.UnlockLevel(3);
        StartGame();
        var map = Find<MapScrollRectController>();
        Assert.Equal(-(map.firstLevelY + 3 * map.levelSpacing), map.content.anchoredPosition.y, 2);
        // Level2 (index 1) is entered and left with Escape. The same map object is reused and now
        // scrolls to index 1, not to the highest unlocked index 3.
        Click("Level2");
        Host.Run(3f);
        Host.PressKey(KeyCode.Escape);
        Host.Step();
        Assert.Same(map, Find<MapScrollRectController>());
        Assert.Equal(-(map.firstLevelY + 1 * map.levelSpacing), map.content.anchoredPosition.y, 2);
    }

    [Fact]
    public void DraggingTheMapScrollsItWithinTheGradeAndSlidesTheSideButtonsOutAndBack()
    {
        StartGame();
        var map = Find<MapScrollRectController>();
        var left = GameObject.Find("Left").transform;
        float startX = left.position.x, startY = map.content.anchoredPosition.y;
        Command("down 540 1200");
        // A 100-pixel drag moves the content by the same 100, and after 0.5 s the Left button has
        // slid 2.2 units out.
        Command("move 540 1100");
        Assert.Equal(startY - 100, map.content.anchoredPosition.y, 2);
        Command("wait 0.5");
        Assert.Equal(startX - 2.2f, left.position.x, 3); // its width + 20 px
        // Drags far past the ends stop at limitValues[0] one way and maxValue the other.
        Command("move 540 -30000");
        Assert.Equal(map.limitValues[0], map.content.anchoredPosition.y, 2);
        Command("move 540 30000");
        Assert.Equal(map.maxValue, map.content.anchoredPosition.y, 2);
        // After release the Left button slides back to where it started.
        Command("up");
        Command("wait 0.5");
        Assert.Equal(startX, left.position.x, 3);

        // With the settings dialog open, a drag leaves the map where it was.
        Click("Setting");
        Command("down 540 1200");
        Command("move 540 1000");
        Command("up");
        Assert.Equal(map.maxValue, map.content.anchoredPosition.y, 2);
    }

    [Fact]
    public void FlickedMapBringsTheSideButtonsBackOnceTheyHaveSlidOut()
    {
        StartGame();
        var left = GameObject.Find("Left").transform;
        float startX = left.position.x;
        // A quick drag and release still brings the Left button back within a second, and the map
        // buttons keep working.
        Command("down 540 1000");
        Command("move 540 1300");
        Command("up");
        Command("wait 1");
        Assert.Equal(startX, left.position.x, 3);
        Click("Setting");
        Assert.NotNull(Find<SettingDialog>());
    }

    [Fact]
    public void MapButtonsOpenTheirDialogsAndBackClosesThem()
    {
        StartGame();
        Click("Setting");
        Assert.NotNull(Find<SettingDialog>());
        // Escape closes the open dialog within 0.4 s.
        Host.PressKey(KeyCode.Escape);
        Host.Run(0.4f);
        Assert.Null(Find<SettingDialog>());

        Click("Daily");
        Assert.NotNull(Find<DailyRewardDialog>());
        Host.PressKey(KeyCode.Escape);
        Host.Run(0.4f);

        Click("Evaluate");
        // The Evaluate button opens the store page built from the application identifier.
        Assert.Contains("Application.OpenURL: market://details?id=" + Application.identifier, Host.Log);

        Click("Under");
        Assert.Equal("Developing,coming soon", Find<RewardDialog>().m_Info.text);
        Host.PressKey(KeyCode.Escape);
        Host.Run(0.4f);
        var map = Find<MapLayer>();
        // With no dialog left, a further Escape keeps the same map.
        Host.PressKey(KeyCode.Escape);
        Host.Run(0.4f);
        Assert.True(Find<MapLayer>() == map);
        Assert.Null(Find<RewardDialog>());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DailyDialogOpensByItselfOnceStartedUntilCollectedToday()
    {
        // Daily rewards have started and were last collected yesterday, so the dialog opens on its
        // own and the map shows the first daily image.
        Prefs.Instance.SetBool(PrefsKeyDef.DAILY_REWARD_START, true);
        Prefs.Instance.SetString(PrefsKeyDef.DAILY_REWARD, DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
        StartGame();
        Assert.NotNull(Find<DailyRewardDialog>());
        Assert.Equal(Find<MapLayer>().dailyRewardImage[0], Find<MapLayer>().dailyImage.sprite);

        Host.Reset();
        Program.RegisterScenes();
        Prefs.Instance.SetBool(PrefsKeyDef.DAILY_REWARD_START, true);
        // Collected today, so no dialog opens and the second image is shown.
        Prefs.Instance.SetString(PrefsKeyDef.DAILY_REWARD, TimeHelper.GetDateNow());
        StartGame();
        Assert.Null(Find<DailyRewardDialog>());
        Assert.Equal(Find<MapLayer>().dailyRewardImage[1], Find<MapLayer>().dailyImage.sprite);
    }

    [Fact]
    public void UnlockedLevelStartsThroughTheLoadLayerAndLockedDoesNothing()
    {
        StartGame();
        // Level2 is still locked, so clicking it opens no load window.
        Click("Level2");
        Assert.Null(Find<LoadWindow>());
        // Level1 opens the load window and sets the current level to 0; after one second the game
        // layer and view have replaced it.
        Click("Level1");
        Assert.NotNull(Find<LoadWindow>());
        Assert.Equal(0, PrefsHelper.Instance.GetCurrentLevelId());
        Host.Run(1f);
        Assert.NotNull(Find<GameLayer>());
        Assert.Null(Find<LoadWindow>());
        Assert.NotNull(Find<GameView>());

        Host.Run(2f);
        // Escape during play returns to the map and removes the game view.
        Host.PressKey(KeyCode.Escape);
        Host.Run(0.4f);
        Assert.NotNull(Find<MapLayer>());
        Assert.Null(Find<GameView>());
        Assert.Empty(Host.Errors);
    }
}
