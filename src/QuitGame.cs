/*
 * Pause-menu dialog whose Home and Restart actions run only after GameAdsController.OnGameFinish
 * calls back, while Exit runs at once. The clicked button is kept in a field for that callback.
 * Restart then either pushes the loading layer or replays the current level in the existing
 * GameView, depending on state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class QuitGame : Dialog
{
    GameView gameView;

    GameObject button;

    public bool state;

    public override void OnShow()
    {
        base.OnShow();
        gameView = FindObjectOfType<GameView>();
    }

    public override void OnClick(GameObject go)
    {
        // Kept in a field because OnClickAfterAD runs later as a callback without arguments.
        button = go;
        base.OnClick(button);

        if (CanClick())
        {
            if (go.name.Equals("Exit"))
            {
                OnClickAfterAD();
            }
            else
            {
                GameAdsController.Instance.OnGameFinish(OnClickAfterAD);
            }
        }
    }

    void OnClickAfterAD()
    {
        switch (button.name)
        {
            case "Home":
                Dismiss();
                m_GameMain.PushLayer(LayerDef.LAYER_MAP);
                break;
            case "Restart":
                Dismiss();
                StartCoroutine(LoadLevel());
                break;
            case "Exit":
                Dismiss();
                break;
            default:
                break;
        }
    }

    IEnumerator LoadLevel()
    {
        // Waits 0.1 seconds after the dismiss before loading.
        yield return new WaitForSeconds(0.1f);
        if (state)
        {
            m_GameMain.PushLayer(LayerDef.LAYER_LOADGAME);
        }
        else
        {
            // Reuses the GameView found in OnShow: it clears the bubbles, replays the current
            // level and pushes the info dialog.
            gameView.ClearBubbles();
            gameView.PlayLevel(PrefsHelper.Instance.GetCurrentLevelId());
            m_GameMain.PushLayer(LayerDef.LAYER_GAMEINFODIALOG);
        }
    }
}
