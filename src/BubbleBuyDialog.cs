/*
 * Keeps the pushed Message in HandleMessage, then each button acts on it: Buy pays coins, Video
 * plays a rewarded video, and both routes end in Give, which dismisses the dialog and hands the
 * item to the GameView's emitter. Leaving without buying goes through Close, which on a lost level
 * (arg1 3) also pushes the restart dialog. remainVideoCount is static, so every instance shares
 * it, and only a finished video lowers it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The offer pushed with a Message: arg1 0 a bomb, 1 a beam, 2 ten moves, 3 the lost level's five moves and a free
/// beam; arg2 the price in coins; extra the text. Paid with coins or a rewarded video.
/// </summary>
public class BubbleBuyDialog : Dialog
{
    //每关可看的视频次数
    public static int remainVideoCount = 3;

    public Text content;
    public Text price;
    public Text tip;

    Message mMsg;

    public override bool HandleMessage(Message msg)
    {
        // Close and Give read mMsg, so a message must be pushed with this dialog; LayerManager
        // calls HandleMessage before OnShow.
        mMsg = msg;
        content.text = msg.extra.ToString();
        price.text = msg.arg2.ToString();
        return true;
    }

    public override void OnClick(GameObject go)
    {
        base.OnClick(go);
        // After Dismiss, later taps do nothing, so a second tap can neither pay nor give again.
        if (!CanClick())
        {
            return;
        }
        switch (go.name)
        {
            case "Buy":
                // Nothing is given when MinusCoins reports the coins could not be taken; the tip
                // is shown and the dialog stays open.
                if (PrefsHelper.Instance.MinusCoins(mMsg.arg2))
                {
                    Give();
                }
                else
                {
                    tip.text = "Not enough coins";
                }
                break;
            case "Video":
                // With no videos left this level or none ready, the RewardDialog is shown instead.
                if (remainVideoCount > 0 && GameAdsController.Instance.IsRewardVideoReady())
                {
                    GameAdsController.Instance.ShowRewardVideo(OnVideoFinish);
                }
                else
                {
                    RewardDialog.Show(0, 2);
                }
                break;
            case "Exit":
                Close();
                break;
        }
    }

    public override void OnBackPressed()
    {
        Close();
    }

    //不买就关闭：输掉的关卡改为询问是否重玩
    void Close()
    {
        Dismiss();
        if (mMsg.arg1 == 3)
        {
            m_GameMain.PushLayer(LayerDef.LAYER_RESTARTGAMEDIALOG);
        }
    }

    void OnVideoFinish(bool rewarded)
    {
        // A video that was not watched through leaves the count and the dialog as they were.
        if (rewarded)
        {
            remainVideoCount--;
            Give();
        }
    }

    void Give()
    {
        Dismiss();
        Emitter emitter = FindObjectOfType<GameView>().emitter;
        switch (mMsg.arg1)
        {
            case 0:
            case 1:
                // arg1 0 or 1 is passed on as the special bubble kind, with a count of one.
                emitter.SetSpecialBubbleCount(mMsg.arg1, 1);
                break;
            case 2:
                emitter.AddBubbleCount(10);
                break;
            case 3:
                emitter.AddBubbleCount(5);
                break;
        }
    }
}
