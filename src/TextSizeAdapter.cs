/*
 * Sizes the RectTransform to the Text's preferred size rounded up to whole cells, at Awake and
 * whenever UpdateTextSize is called.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextSizeAdapter : MonoBehaviour {
    public float m_CellWidth;
    public float m_CellHeight;

    private void Awake()
    {
        UpdateTextSize();
    }

    public void UpdateTextSize()
    {
        Text text = GetComponent<Text>();
        var textW = fitToCell(text.preferredWidth, m_CellWidth);
        var textH = fitToCell(text.preferredHeight, m_CellHeight);
        (transform as RectTransform).sizeDelta = new Vector2(textW, textH);
    }

    /// <summary>
    /// Cell sizes below 1 disable rounding. A width of 130 with cell 32 becomes ceil(4.06) * 32 =
    /// 160.
    /// </summary>
    static private float fitToCell(float x, float cellSize)
    {
        if (cellSize < 1) return x;
        return Mathf.Ceil(x / cellSize) * cellSize;
    }
}
