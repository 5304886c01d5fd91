/*
 * Maps bubble colors and super powers to entries of one fixed eight-color palette, and holds the
 * background text color.
 */
using UnityEngine;

public class ColorHelper {
    /// <summary>
    /// Indices 0 to 5 serve bubble colors, with index 0 also used for Random and unknown values;
    /// indices 6 and 7 serve Bomb and Beam.
    /// </summary>
    private static Color[] colors = { 
        new Color(0x36/255f,0xBF/255f,0x07/255f),
        new Color(0xFF/255f,0x90/255f,0x00/255f),
        new Color(0x00/255f,0xE7/255f,0xB9/255f),
        new Color(0x1D/255f,0x69/255f,0xD6/255f),     
        new Color(0xCD/255f,0x16/255f,0x08/255f),
        new Color(0x9D/255f,0x12/255f,0xC9/255f),
        new Color(0xFF/255f,0x25/255f,0xEF/255f),
        new Color(0xFF/255f,0xD2/255f,0x00/255f)
    };

    //背景文字颜色
    private static Color textColor = new Color(0x56 / 255f, 0xE3 / 255f, 0xFC / 255f); //浅蓝

    /// <summary>
    /// Unlike BubbleModel.ColorToUnityColor, this uses the palette, so Random resolves to the same
    /// entry as Green.
    /// </summary>
    public static Color ColorToUnityColor(BubbleModel.Color color)
    {
        switch (color)
        {
            case BubbleModel.Color.Random:
                return colors[0];
            case BubbleModel.Color.Blue:
                return colors[3];
            case BubbleModel.Color.Green:
                return colors[0];
            case BubbleModel.Color.Red:
                return colors[4];
            case BubbleModel.Color.Yellow:
                return colors[1];
            case BubbleModel.Color.Purple:
                return colors[5];
            case BubbleModel.Color.Orange:
                return colors[2];
        }
        return colors[0];
    }

    /// <summary>
    /// Any power other than Beam, including values not listed, gets index 6.
    /// </summary>
    public static Color GetSuperPowerColor(Bubble.SuperPower power)
    {
        switch(power)
        {
            case Bubble.SuperPower.Bomb:
                return colors[6];
            case Bubble.SuperPower.Beam:
                return colors[7];
        }
        return colors[6];
    }

    internal static Color GetTextColor()
    {
        return textColor;
    }
}
