/*
 * Creates and fills a reward or notice dialog. Show picks the text, button and images from
 * coinTipType: 0 means a coin reward, 3 a notice with an OK button, and any other value a notice
 * with a close button. SetReward only sets the coin text and triggers the coin effect; it does not
 * change any stored coin count.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardDialog : Dialog
{
    public static string PATH = "RewardDialog";

    public Text m_Info;
    public GameObject btnOK;
    public GameObject btnClose;

    public Sprite[] tipImgs;
    public Image tipImage;
    public Image tipImage2;

    public GameObject coinEffect;

    /// <summary>
    /// Indexed by coinTipType, so values must stay 0 to 3; index 0 is never read, because type 0
    /// goes through SetReward.
    /// </summary>
    string[] tips = { "", "Developing,coming soon", "Ads not ready", "New Reward" };

    public static RewardDialog Show(int coinsNum, int coinTipType = 0)
    {
        GameMain gameMain = GameObject.FindObjectOfType<GameMain>();
        var prefab = ResourceManager.LoadPrefab(ResourceDef.DIALOGS + PATH);
        var dialog = gameMain.AddLayer(prefab) as RewardDialog;
        dialog.m_GameMain = gameMain;
        // Example: Show(0, 1) sets the text "Developing,coming soon", shows the close button,
        // hides OK, sets tipImage to tipImgs[1] and hides tipImage2.
        if (coinTipType == 0)
        {
            dialog.SetReward(coinsNum);
            dialog.SetButton(true);
        }
        else
        {
            if (coinTipType == 3)
            {
                dialog.SetContent(coinTipType);
                dialog.SetButton(true);
            }
            else
            {
                dialog.SetContent(coinTipType);
                dialog.SetButton(false);
            }
        }
        dialog.SetImage(coinTipType);

        return dialog;
    }

    void SetImage(int coinTipType)
    {
        if (coinTipType == 3)
        {
            tipImage2.gameObject.SetActive(true);
            // Type 3 also uses the next sprite, so tipImgs needs at least five entries.
            tipImage2.sprite = tipImgs[coinTipType + 1];
            tipImage2.SetNativeSize();

        }else
        {
            tipImage2.gameObject.SetActive(false);
        }
        tipImage.sprite = tipImgs[coinTipType];
        tipImage.SetNativeSize();
    }

    void SetContent(int coinTipType)
    {
        m_Info.text = tips[coinTipType];
    }

    void SetButton(bool state)
    {
        btnOK.SetActive(state);
        // Exactly one of the two buttons is visible at a time.
        btnClose.SetActive(!state);
    }

    public void SetReward(int coinsNum)
    {
        m_Info.text = "Get Coin:" + coinsNum;
        // Invoke finds ShowEffect by name and calls it 0.3 seconds after the text is set.
        Invoke("ShowEffect", 0.3f);
    }

    void ShowEffect()
    {
        coinEffect.SetActive(true);
        GameMain.Instance.PlaySound("gold_collect");
    }

    public override void OnClick(GameObject go)
    {
        // Clicks rejected by CanClick skip the base handling too.
        if (CanClick())
        {
            base.OnClick(go);
            //这个对话框是完全自己处理自己的，所以我们在这里控制他的消失
            switch (go.name)
            {
                case "btn_close":
                    Dismiss();
                    break;
                case "btn_ok":
                    Dismiss();
                    break;
                default:
                    break;
            }
            // Any accepted click turns off the coin effect, whether or not the dialog was
            // dismissed.
            coinEffect.SetActive(false);

        }

    }
}
