/*
 * Drives the game's dialogs by clicking buttons by name, as a player would. It covers the settings
 * mutes, the pause menu, the daily reward, the store, and the shop, reward, quit and level-reward
 * dialogs. Closing a dialog is followed by a short Host.Run so its exit finishes before the next
 * assert.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class DialogTests : GameTest
{
    [Fact]
    public void SettingsMuteMusicAndSoundsAndTheMutesApplyAtStart()
    {
        StartGame();
        Click("Setting");
        var dialog = Find<SettingDialog>();
        Click("BGM");
        // One BGM click mutes the music and hides its highlight; the setting is stored in prefs
        // along with the sound mute below.
        Assert.True(GameMain.m_BgmAudioSource.mute);
        Assert.False(dialog.bgmHighLight.gameObject.activeSelf);
        Click("SOUND");
        Assert.All(GameMain.m_SoundAudioSource, s => Assert.True(s.mute));
        Assert.False(dialog.soundHighLight.gameObject.activeSelf);
        Assert.True(Prefs.Instance.GetBool(PrefsKeyDef.BGM_MUTE) && Prefs.Instance.GetBool(PrefsKeyDef.SOUND_MUTE));
        Click("SOUND");
        Assert.False(GameMain.m_SoundAudioSource[0].mute);
        Click("Exit");
        Host.Run(0.4f);
        Assert.Null(Find<SettingDialog>());

        // The second half starts over with both mutes already in prefs, so starting the game alone
        // must apply them.
        Host.Reset();
        Program.RegisterScenes();
        Prefs.Instance.SetBool(PrefsKeyDef.BGM_MUTE, true);
        Prefs.Instance.SetBool(PrefsKeyDef.SOUND_MUTE, true);
        StartGame();
        Assert.True(GameMain.m_BgmAudioSource.mute);
        Assert.All(GameMain.m_SoundAudioSource, s => Assert.True(s.mute));
    }

    [Fact]
    public void PauseMenuGoesOnRestartsOrGoesHome()
    {
        var view = PlayLevel(1);
        // After one shot, Restart is expected to bring the emitter back to 25 bubbles and the
        // board back to level 1's count of non-empty cells.
        TestLevel.Shoot(view.GetCellCenterWorldPosition(3, 5));
        Click("PauseButton");
        Assert.NotNull(Find<QuitGame>());
        Click("Exit");
        Host.Run(0.4f);
        Assert.Null(Find<QuitGame>());

        Click("PauseButton");
        Click("Restart");
        Host.Run(0.2f);
        Assert.NotNull(Find<GameInfoDialog>());
        Assert.Equal(25, view.emitter.bubbleCount);
        Assert.Equal(LevelUtils.LoadLevel(1).stagedBubbles.Count(b => b != null), TestLevel.Bubbles(view).Count);

        Assert.False(Host.Click("PauseButton")); // under the level's info dialog
        // After two seconds the pause button can be clicked again.
        Host.Run(2f);
        Click("PauseButton");
        Click("Home");
        Assert.NotNull(Find<MapLayer>());
        // Going home destroys the game view, so the captured reference compares equal to null.
        Assert.True(view == null);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DailyRewardIsCollectedOnceADayDayAfterDay()
    {
        StartGame();
        Click("Daily");
        var days = Find<DailyRewardDialog>().GetComponentsInChildren<DayRewardControl>();
        Assert.Equal(7, days.Length);
        // Day 1 pays 20 coins and day 7 shows a chest; today's slot shows Button1 while day 2
        // shows Button.
        Assert.Equal("20 Coins", days[0].transform.Find("Text").GetComponent<Text>().text);
        Assert.Equal("chest", days[6].transform.Find("Image").GetComponent<Image>().sprite.name);
        Assert.True(days[0].transform.Find("Button1").gameObject.activeSelf);
        Assert.True(days[1].transform.Find("Button").gameObject.activeSelf);

        Click("Button1");
        Assert.Equal(20, PrefsHelper.Instance.GetCoins());
        Assert.Equal("Get Coin:20", Find<RewardDialog>().m_Info.text);
        // Collecting stores today's date, a count of 1 and the start flag. The slot turns
        // Collected and Button1 can no longer be clicked.
        Assert.Equal(TimeHelper.GetDateNow(), Prefs.Instance.GetString(PrefsKeyDef.DAILY_REWARD));
        Assert.Equal(1, Prefs.Instance.GetInt(PrefsKeyDef.DAILY_REWARD_COUNT, 0));
        Assert.True(Prefs.Instance.GetBool(PrefsKeyDef.DAILY_REWARD_START));
        Assert.True(days[0].transform.Find("Collected").gameObject.activeSelf);
        Assert.False(Host.Click("Button1"));
        Click("btn_ok");
        Click("Exit");
        Host.Run(0.4f);
        Assert.Equal("daily_done", Find<MapLayer>().dailyImage.sprite.name);

        // Moving the stored date back one day makes the next reward collectable: day 1 stays
        // Collected, and Button1 now pays 30 more, 50 in all.
        Prefs.Instance.SetString(PrefsKeyDef.DAILY_REWARD, DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
        Click("Daily");
        days = Find<DailyRewardDialog>().GetComponentsInChildren<DayRewardControl>();
        Assert.True(days[0].transform.Find("Collected").gameObject.activeSelf);
        Click("Button1");
        Assert.Equal(20 + 30, PrefsHelper.Instance.GetCoins());
    }

    [Fact]
    public void StorePurchaseIsAnsweredUnpaidAndAddsNoCoins()
    {
        StartGame();
        PrefsHelper.Instance.AddCoins(5);
        Click("AddCoins");
        var store = Find<StoreDialog>();
        var coins = Find<CoinsController>();
        Assert.Same(store.transform, coins.transform.parent);
        // While the store is open, the coins counter is moved under it and its button disabled;
        // Exit moves it back to the map and enables it.
        Assert.False(coins.btn.interactable);
        Click("3");
        // Buying pack 3 fails in this host and logs a product id built from the app identifier;
        // the coins stay at 5.
        Assert.Contains(Host.Log, l => l.StartsWith("IAPManager OnPurchaseFailed " + Application.identifier + ".coins3"));
        Assert.Equal(5, PrefsHelper.Instance.GetCoins());
        Click("Exit");
        Assert.Same(Find<MapLayer>().transform, coins.transform.parent);
        Assert.True(coins.btn.interactable);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ShopRewardQuitAndLevelRewardDialogs()
    {
        StartGame();
        ShopDialog.Show();
        Click("btn_add");
        // btn_add adds 100 to a fresh save's zero coins.
        Assert.Equal(100, PrefsHelper.Instance.GetCoins());

        var reward = RewardDialog.Show(50);
        Assert.Equal("Get Coin:50", reward.m_Info.text);
        Assert.False(reward.coinEffect.activeSelf);
        // The coin effect and the OK button appear after about 0.4 s.
        Host.Run(0.4f);
        Assert.True(reward.coinEffect.activeSelf);
        Assert.True(reward.btnOK.activeSelf);
        Click("btn_ok");
        // A second argument of 3 shows New Reward with the second tip image; with 2, a close
        // button replaces OK.
        reward = RewardDialog.Show(0, 3);
        Assert.Equal("New Reward", reward.m_Info.text);
        Assert.True(reward.tipImage2.gameObject.activeSelf);
        Click("btn_ok");
        reward = RewardDialog.Show(0, 2);
        Assert.True(reward.btnClose.activeSelf && !reward.btnOK.activeSelf);
        Click("btn_close");

        QuitDialog.Show();
        // btn_show opens a second QuitDialog over the first, and btn_quit closes one, leaving one.
        Click("btn_show");
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<QuitDialog>().Length);
        Click("btn_quit");
        Host.Run(0.4f);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<QuitDialog>());

        // Pushing the level-reward layer with arg1 12 shows that amount, and the dialog is gone
        // within 1.4 s.
        var level = (LevelRewardDialog)GameMain.Instance.PushLayer(LayerDef.LAYER_LEVELREWARDDIALOG, new Message { arg1 = 12 });
        Assert.Equal("Get 12 Coins", level.content.text);
        Host.Run(1.4f);
        Assert.True(level == null);
        Assert.Empty(Host.Errors);
    }
}
