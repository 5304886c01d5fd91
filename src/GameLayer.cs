/*
 * Game screen layer that owns a GameView instance, starts the current level when shown and
 * destroys the view when hidden. When a "test_level" PlayerPrefs key is present, Start reads it
 * and plays that level instead. The view's onWin event switches the overlay mask.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameLayer : LayerMain
{
    public GameObject m_GameViewPrefab;
    GameView mGameView;
    CanvasScaler mCanvasScaler;
    public GameObject mask;

    private void Start()
    {
        if (PlayerPrefs.HasKey("test_level"))
        {
            int level = PlayerPrefs.GetInt("test_level");
            // The key is deleted right after reading, so the test level plays only once.
            PlayerPrefs.DeleteKey("test_level");

            if (mGameView == null)
            {
                mGameView = Instantiate(m_GameViewPrefab).GetComponent<GameView>();
            }

            mGameView.PlayLevel(level);
        }
        // The mask starts hidden, and GameView's onWin sets it later.
        ShowMask(false);
    }

    //弹出层完成显示后，Unity调用这个函数
    public override void OnShow()
    {
        mCanvasScaler = GetComponentInParent<CanvasScaler>();
        Debug.Log("scaleFactor = " + mCanvasScaler.scaleFactor);

        //一定要先调用父类的，然后再调用我们自己的，将我们自己的置于上层，醒目
        base.OnShow();

        if (mGameView == null)
        {
            mGameView = Instantiate(m_GameViewPrefab).GetComponent<GameView>();
        }
        // OnHide destroys the view, so the next OnShow sees it as null and creates and subscribes
        // a fresh instance.
        mGameView.onWin += ShowMask;

        // While the test key still exists, starting the level is left to Start.
        if (!PlayerPrefs.HasKey("test_level"))
        {
            mGameView.PlayLevel(PrefsHelper.Instance.GetCurrentLevelId());
        }

        m_GameMain.PushLayer(LayerDef.LAYER_GAMEINFODIALOG);
    }

    void ShowMask(bool state)
    {
        mask.SetActive(state);
    }

    public override void OnHide()
    {
        base.OnHide();
        BuyNormalBubbleTip.Instance.HideBuyButton();
        Destroy(mGameView.gameObject);
    }

    public override void OnClick(GameObject go)
    {
        base.OnClick(go);
        switch (go.name)
        {
            case "PauseButton":
                m_GameMain.PushLayer(LayerDef.LAYER_GAMESETTINGDIALOG);
                break;
            case "pass":
                // Records a score of 1 for the current level, advances the current level by one
                // and returns to the map.
                PrefsHelper.Instance.SetLevelScore(PrefsHelper.Instance.GetCurrentLevelId(), 1);
                PrefsHelper.Instance.SetCurrentLevelId(PrefsHelper.Instance.GetCurrentLevelId() + 1);
                PushLayer(LayerDef.LAYER_MAP);
                break;
            default:
                break;
        }
    }
}
