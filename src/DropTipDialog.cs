using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The short tip over the board: praise for a big drop (tips 0..3, with the count) or the moves running out (tip 4).
/// </summary>
public class DropTipDialog : MonoBehaviour
{
    public static DropTipDialog Instance;

    public Text tipText;
    //{0} 是掉落数
    public string[] tips;
    public float showTime = 1.5f;

    void Awake()
    {
        Instance = this;
    }

    public void Show(int tipId, int count)
    {
        tipText.text = string.Format(tips[tipId], count);
        tipText.gameObject.SetActive(true);
        CancelInvoke("Hide");
        Invoke("Hide", showTime);
    }

    void Hide()
    {
        tipText.gameObject.SetActive(false);
    }
}
