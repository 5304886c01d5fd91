// Stand-in for the ad service: no interstitial, banner or rewarded video is ever shown.
using System;

public class GameAdsController
{
    static GameAdsController instance;

    public static GameAdsController Instance { get { return instance ?? (instance = new GameAdsController()); } }

    public void OnGameFinish(Action callback) { if (callback != null) callback(); }

    public void HideBanner() { }

    public bool IsRewardVideoReady() { return false; }

    public void ShowRewardVideo(Action<bool> onFinish) { if (onFinish != null) onFinish(false); }
}
