/*
 * Shop prompt that shows its buy button at most once until reset, and opens the purchase dialog
 * layer with a price message. HideBuyButton resets by default, so the next ShowBuyButton shows the
 * button again; passing false keeps it suppressed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// shop中购买特殊气泡的 提示框
/// </summary>
public class BuyNormalBubbleTip : MonoBehaviour {
    public static BuyNormalBubbleTip Instance = null;
    private Message msg;
    public Button buyBtn;
    private bool needShowBtn = true;
    void Awake()
    {
        Instance = this;
        msg = new Message();
    }

    public void ShowBuyButton()
    {
        if (needShowBtn)
        {
            buyBtn.gameObject.SetActive(true);
            needShowBtn = false;
        }
    }

    public void HideBuyButton(bool reset = true)
    {
        buyBtn.gameObject.SetActive(false);
        if(reset)
            ResetParam();
    }

    public void ResetParam()
    {
        needShowBtn = true;
    }

    public void GoToBuyDialog()
    {
        msg.arg1 = 2; //gem
        msg.arg2 = 13; //额外10步的价格
        msg.extra = "Get +10 extra moves";
        // The same Message instance is reused on every push.
        LayerManager.sInstance.PushLayer(LayerDef.LAYER_BUBBLEBUYDIALOG, msg);
    }
}
