using UnityEngine.UI;

/// <summary>
/// Shows the level about to start, then closes by itself.
/// </summary>
public class GameInfoDialog : Dialog
{
    public Text levelText;
    public float showTime = 1.5f;

    public override void OnShow()
    {
        base.OnShow();
        levelText.text = "Level " + (PrefsHelper.Instance.GetCurrentLevelId() + 1);
        Invoke("Dismiss", showTime);
    }
}
