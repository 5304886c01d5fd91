using UnityEngine;

/// <summary>
/// The look of a bomb or a beam bubble.
/// </summary>
public class SpecialBubble : MonoBehaviour
{
    //按 Bubble.SuperPower 排列：None, Bomb, Beam
    public Sprite[] sprites;

    public void SetSprite(Bubble.SuperPower power)
    {
        GetComponent<SpriteRenderer>().sprite = sprites[(int)power];
    }
}
