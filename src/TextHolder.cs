/*
 * Wraps an optional Text reference, ignoring text and visibility changes when no Text is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextHolder : MonoBehaviour
{
    public Text text;

    public void SetText(string text)
    {
        if (this.text != null)
        {
            this.text.text = text;
        }
    }

    public void SetTextActive(bool active)
    {
        if (text != null)
        {
            text.gameObject.SetActive(active);
        }
    }
}
