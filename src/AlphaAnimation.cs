/*
 * Fades a UI object between two alpha values. OnInit finds its Graphic or CanvasGroup once, and
 * each step DoAnimation lerps by progress t, clamps the result to 0–1 and applies it.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlphaAnimation : TweenAnimation
{
	private float mStartAlpha;
	private float mEndAlpha;
	private Graphic graphic;
	private CanvasGroup canvasGroup;

	public AlphaAnimation (float startAlpha, float endAlpha)
	{
		mStartAlpha = startAlpha;
		mEndAlpha = endAlpha;
	}

	protected override void OnInit ( GameObject go, bool damping)
	{
		if (go != null) {
			UIAnimation.GetAlphaComponent( go.transform, out graphic, out canvasGroup);
		}
		if (damping) {
			// Passes the alpha change scaled to 0–255 units, so a fade from 0 to 1 gives 255.
			SetDampingValueDelta ((mEndAlpha - mStartAlpha) * 255, 0);
		}
	}
	
	protected override void DoAnimation(float t)
	{
		var alpha = Mathf.LerpUnclamped (mStartAlpha, mEndAlpha, t);
		alpha = Mathf.Clamp (alpha, 0.0f, 1.0f);
		if (go != null) {
			UIAnimation.ApplyAlphaToComponent (graphic, canvasGroup, alpha);
		}
	}
}
