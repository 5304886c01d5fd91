/*
 * Loads bubble sprites from Resources by color name. One color sets this object's own renderer;
 * two colors set the "Left" and "Right" child renderers.
 */
using UnityEngine;

public class ColorBubble : MonoBehaviour {
	public ColorBubble() {}
	
	public void SetColors(BubbleModel.Color[] colors)
	{
		// Any other length, including empty, changes nothing.
		if (colors.Length == 1)
			GetComponent<SpriteRenderer>().sprite = LoadSoleColorSprite(colors[0]);
		else if (colors.Length == 2)
		{
			this.transform.Find("Left").GetComponent<SpriteRenderer>().sprite = LoadSidedColorSprite(colors[0], true);
			this.transform.Find("Right").GetComponent<SpriteRenderer>().sprite = LoadSidedColorSprite(colors[1], false);
		}
	}
	
	private Sprite LoadSoleColorSprite(BubbleModel.Color color)
	{
		var path = string.Format("Textures/NewBubbles/ball_{0}", color.ToString().ToLower());
		return Resources.Load<Sprite>(path);
	}
	
	private Sprite LoadSidedColorSprite(BubbleModel.Color color, bool isLeft)
	{
		// For example, a color named Red on the left loads "Textures/NewBubbles/p_ball_left_red".
		var path = string.Format("Textures/NewBubbles/p_ball_{0}_{1}", isLeft ? "left" : "right", color.ToString().ToLower());
		var sprite = Resources.Load<Sprite>(path);
		// A missing sided sprite throws, whereas the single-color path returns null.
		if (sprite == null)
			throw new System.Exception($"no sided sprite found for {path}");
		return sprite;
	}
}
