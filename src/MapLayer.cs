/*
 * Level map layer. On each show it places the end-of-map marker and sets the scroll limit from the
 * highest unlocked level, scrolls to a level, reattaches the shared coin display and refreshes the
 * daily reward icon. Start creates that coin display and stores it on GameMain for other layers to
 * reparent. Buttons are handled in OnClick by GameObject name, and the side MapButtons slide out
 * and back through HideMapButton and ShowMapButton.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MapLayer : LayerMain
{
    public MapScrollRectController m_MapScrollRectController;

    MapButton[] mMapButtonList;
    CanvasScaler mCanvasScaler;

    public Sprite[] dailyRewardImage;
    public Image dailyImage;

    public RectTransform endImage;
    /// <summary>
    /// Y positions for the end marker, indexed by the grade from MathHelper.GetEndGrade; with five
    /// entries, the grade must be 0 to 4.
    /// </summary>
    float[] endPosY = { -18542, -13921, -9400, -4836, -324 };

    public GameObject mask;

    // Use this for initialization
    void Start()
    {
        mCanvasScaler = GetComponentInParent<CanvasScaler>();
        Debug.Log("mCanvasScaler.scaleFactor = " + mCanvasScaler.scaleFactor);
         Debug.Log("mCanvasScaler.dynamicPixelsPerUnit = " + mCanvasScaler.dynamicPixelsPerUnit);
          Debug.Log("mCanvasScaler.defaultSpriteDPI = " + mCanvasScaler.defaultSpriteDPI);
           Debug.Log("mCanvasScaler.referencePixelsPerUnit = " + mCanvasScaler.referencePixelsPerUnit);
            Debug.Log("mCanvasScaler.physicalUnit = " + mCanvasScaler.physicalUnit);
        // The coin display is created once here, parented to the map, and shared through GameMain.
        m_GameMain.coinObj = CoinsController.AddCoinsComponent(transform);
        m_GameMain.coinObj.SetParent(transform);
        //获取所有的地图按钮
        mMapButtonList = GetComponentsInChildren<MapButton>();
    }

    public override void OnTranslucentShow()
    {
        base.OnTranslucentShow();
        // Unlike OnShow this has no null check, so coinObj must already exist from Start.
        m_GameMain.coinObj.SetParent(transform);
        SetDailyRewardImage();
    }

    void SetDailyRewardImage()
    {
        string lastTime = Prefs.Instance.GetString(PrefsKeyDef.DAILY_REWARD);
        string today = TimeHelper.GetDateNow();
        // The stored date string is compared with today's; a match means the reward was already
        // taken today, so sprite 1 is shown.
        if (lastTime.Equals(today))
        {
            dailyImage.sprite = dailyRewardImage[1];
        }
        else
        {
            dailyImage.sprite = dailyRewardImage[0];
            // Otherwise sprite 0 is shown, and the reward dialog opens on its own only when the
            // DAILY_REWARD_START flag is set.
            if (Prefs.Instance.GetBool(PrefsKeyDef.DAILY_REWARD_START))
            {
                m_GameMain.PushLayer(LayerDef.LAYER_DAILYREWARDDIALOG);
            }
        }
    }

    /// <summary>
    /// The first OnShow scrolls to the highest unlocked level, and later ones go back to the
    /// current level.
    /// </summary>
    bool firstShow = true;

    //弹出层完成显示后，Unity调用这个函数
    public override void OnShow()
    {
        base.OnShow();

        InitEndImage();

        if (firstShow)
        {
            firstShow = false;
            FixViewNewPos();
        }
        else
        {
            FixViewPos();
        }

        // Guards against coinObj not existing yet.
        if (m_GameMain.coinObj != null)
        {
            m_GameMain.coinObj.SetParent(transform);
        }

        SetDailyRewardImage();

        // The banner ad is hidden whenever the map is shown.
        GameAdsController.Instance.HideBanner();
    }

    void InitEndImage()
    {
        int maxLevel = PrefsHelper.Instance.GetMaxUnlockedLevelId();       //最大解锁关卡
        int i = MathHelper.GetEndGrade(maxLevel);
        endImage.anchoredPosition3D = new Vector3(0, endPosY[i], 0);
        // Example: grade 2 puts the marker at y -9400 and hides it; only grade 4 shows it.
        if (i < 4)
        {
            endImage.GetComponent<Image>().enabled = false;
        }
        else
        {
            endImage.GetComponent<Image>().enabled = true;
        }
        // The same grade sets how far the map can scroll upward.
        m_MapScrollRectController.SetLimitValue(i);        //可向上滚动范围
    }

    IEnumerator FixViewPosDelay(float time)
    {
        yield return new WaitForSeconds(time);
        // After the delay, the mask is hidden and the view scrolls to the highest unlocked level.
        mask.SetActive(false);
        FixViewNewPos();
    }

    void FixViewPos(bool state = false)
    {
        // state is passed to GoToLevel unchanged, and only the "Top" button passes true.
        m_MapScrollRectController.GoToLevel(PrefsHelper.Instance.GetCurrentLevelId(), state);
    }

    void FixViewNewPos(bool state = false)
    {
        m_MapScrollRectController.GoToLevel(PrefsHelper.Instance.GetMaxUnlockedLevelId(), state);
    }

    public override void OnClick(GameObject go)
    {
        base.OnClick(go);

        switch (go.name)
        {
            case "Top":
                FixViewNewPos(true);
                break;
            case "Setting":
                m_GameMain.PushLayer(LayerDef.LAYER_SETTINGDIALOG);
                break;
            case "Daily":
                m_GameMain.PushLayer(LayerDef.LAYER_DAILYREWARDDIALOG);
                break;
            case "Evaluate":
                GotoAppStore();
                break;
            case "Under":
                // Opens RewardDialog with tip type 1, which gives tip text and a close button and
                // no coin reward.
                RewardDialog.Show(0,1);
                break;
            default:
                break;
        }
    }

    void GotoAppStore()
    {
        string url = string.Empty;
        url = "market://details?id=" + Application.identifier;
        Application.OpenURL(url);
    }

    /// <summary>
    /// 显示左右两边的底部导航按钮
    /// </summary>
    public void ShowMapButton()
    {
        Debug.Log("ShowMapButton");
        // mMapButtonList is filled in Start from active children only, so buttons that were
        // inactive then are never moved.
        foreach (MapButton button in mMapButtonList)
        {
            button.Show();
        }
    }

    /// <summary>
    /// 隐藏左右两边的底部导航按钮
    /// </summary>
    public void HideMapButton()
    {
        Debug.Log("HideMapButton");
        foreach (MapButton button in mMapButtonList)
        {
            button.Hide();
        }
    }

    /// <summary>
    /// Empty override: back presses are not acted on while the map is shown.
    /// </summary>
    public override void OnBackPressed()
    {
    }
}
