using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gives a button's Image its enabled or its disabled sprite.
/// </summary>
public class SpriteGroup : MonoBehaviour
{
    public Sprite enabledSprite;
    public Sprite disabledSprite;

    public bool StateEnabled
    {
        set
        {
            GetComponent<Image>().sprite = value ? enabledSprite : disabledSprite;
        }
    }
}
