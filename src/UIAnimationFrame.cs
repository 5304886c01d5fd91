/*
 * Samples keyframe tracks. frames is a flat array of records of component floats, each a key time
 * followed by values. Interpolate finds the pair of keys around a time, eases the fraction between
 * them and lerps each value.
 */
using UnityEngine;

public class UIAnimationFrame
{
	private string type;

	private int component;

	private float[] frames;

	private float wrapFrame = 0;

	private float lastFrame = 0;

	private Interpolator interpolator;

	/// <summary>
	/// Shared by every instance, so each call overwrites the previous result. Slots 0–1 hold
	/// values, and slot 2 holds the wrap time or 0.
	/// </summary>
	private static float[] sResult = new float[3];

	public UIAnimationFrame ()
	{
		
	}
	
	public void Init (string type, int component, float[] frames, int timeLimit, Interpolator interpolator)
	{
		this.type = type;
		this.component = component;
		this.frames = frames;
		this.interpolator = interpolator;
		this.wrapFrame = this.lastFrame = 0;
		// wrapFrame ends as the last record's time and lastFrame as the largest time, so they
		// differ only when the last key is earlier than some other key.
		if (frames != null && component > 1) {
			for (var i = 0; i < frames.Length; i+= component) {
				wrapFrame = frames [i];
				lastFrame = Mathf.Max (lastFrame, frames [i]);
			}
		}
	}
	
	public float[] Interpolate (float time)
	{
		if (this.frames == null || component == 0) {
			return null;
		}

	

	
		time = Mathf.Max (time, 0);
		sResult [2] = time > lastFrame ? wrapFrame : 0;
		// Loops between wrapFrame and lastFrame. For key times 0, 2, 1 and a time of 3.5: (3.5 −
		// 1) % 1 + 1 = 1.5. Otherwise time is held at the end.
		if (wrapFrame >= 0 && wrapFrame < this.lastFrame) {
			time = (time - wrapFrame) % (lastFrame - wrapFrame) + wrapFrame;
		} else {
			time = Mathf.Min (time, this.lastFrame);
		}
		float[] frames = this.frames;
		int count = this.frames.Length / this.component;
		int index = 1;
		// Finds the first key after index 0 whose time exceeds time, then clamps it to the last
		// key.
		for (; index < count; index++) {
			if (frames [index * component] > time) {
				break;
			}
		}
		index = Mathf.Min (index, count - 1);
		int sourceIndex = Mathf.Max (index - 1, 0) * this.component;
		int destIndex = index * this.component;
		// Fraction through the segment; a zero-length segment gives 0. Keys (0, 10) and (2, 30) at
		// time 0.5 give f = 0.25, which is value 15 when linear.
		float f = frames [destIndex] > frames [sourceIndex] ? (time - frames [sourceIndex]) / (frames [destIndex] - frames [sourceIndex]) : 0;
		f = Mathf.Max (f, 0);
		f = Mathf.Min (f, 1);
		if (this.interpolator != null) {
			f = this.interpolator.Interpolate (f);
		}
		for (int i = 1; i < this.component; i++) {
			float from = frames [sourceIndex + i];
			float to = frames [destIndex + i];
			sResult [i - 1] = (to - from) * f + from;
		}

		return sResult;
	}
	
	public void Print ()
	{
		var info = this.type + " ";
		if (this.frames.Length > 0) {
			info += "frames: [";
			for (int i = 0; i < this.frames.Length; i++) {
				if (i > 0) {
					info += ", ";
				}
				info += this.frames [i];
			}
			info += "]";
		}
		Debug.Log (info);
	}
}
