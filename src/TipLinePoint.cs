/*
 * Positions and shows one marker sprite, tinting it with a color shared by every marker and
 * layering it by count and beam flag.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class TipLinePoint : MonoBehaviour
{
    public SpriteRenderer img;
    /// <summary>
    /// Static, so ChangeLineColor reaches every marker, but each picks it up only at its next Show.
    /// </summary>
    private static Color lineColor;

    SortingGroup sortGroup;

    public void Show(int count, Vector3 pos, bool isBeam = false)
    {
        if (sortGroup == null)
        {
            sortGroup = gameObject.AddComponent<SortingGroup>();
        }

        img.color = lineColor;
        transform.position = pos;

        if (count > 0)
        {
            sortGroup.sortingOrder = GameView.TIPPOINT_SORTING_ORDER;
            if (isBeam)
            {
                sortGroup.sortingOrder = GameView.TIPPOINT_SORTING_ORDER + 30;
            }
        }
        else
        {
            // A count of zero or less keeps the marker active but sorts it low.
            sortGroup.sortingOrder = -110;
        }
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public static void ChangeLineColor(Color color)
    {
        lineColor = color;
    }
}
