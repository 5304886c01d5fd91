/*
 * Dialog that shows the coin amount carried in a message and dismisses itself one second after it
 * is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LevelRewardDialog : Dialog
{
    public Text content;

    public override void OnShow()
    {
        base.OnShow();
        StartCoroutine(DissmissDelay());
    }

    IEnumerator DissmissDelay()
    {
        yield return new WaitForSeconds(1);
        Dismiss();
    }

    public override bool HandleMessage(Message msg)
    {
        InitContent(msg);
        return base.HandleMessage(msg);
    }

    void InitContent(Message msg)
    {
        // A message with arg1 of 50 gives "Get 50 Coins".
        content.text = "Get " + msg.arg1 + " Coins";
    }
}
