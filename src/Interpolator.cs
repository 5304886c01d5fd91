/*
 * Easing curves for animations. An Interpolator maps progress t to an eased value, and
 * InterpolatorFactory.Get parses a spec such as "ease-in 3" (a curve name, then an optional number
 * after a space) into an instance, caching it by the full string.
 */
using UnityEngine;
using System.Collections.Generic;

public interface Interpolator
{
	float Interpolate (float t);
}

public class InterpolatorFactory
{
	/// <summary>
	/// Describes the same curve as sDefaultInterpolator.
	/// </summary>
	public const string DEFAULT = "ease-in-out 2";

		// 线性插值
	public const string LINEAR = "linear";
		// 加速插值
	public const string EASE_IN = "ease-in";
		// 减速插值
	public const string EASE_OUT = "ease-out";
		// 先加速再减速的插值
	public const string EASE_IN_OUT = "ease-in-out";
		// 正弦波动插值
	public const string SIN = "sin";

	private static readonly char SPLIT_CHARS = ' ';

	private static Dictionary<string, Interpolator> sInterpolators = new Dictionary<string, Interpolator> ();
	private static Interpolator sDefaultInterpolator = new EaseInOutInterpolator (2f);

	public static Interpolator Get (string str)
	{
		// Null or empty specs return the shared default and are never cached.
		if (string.IsNullOrEmpty (str)) {
			return sDefaultInterpolator;
		}

		Interpolator interpolator = null;
		sInterpolators.TryGetValue (str, out interpolator);
		if (interpolator != null) {
			return interpolator;
		}

		// Split always yields at least one element, so args[0] exists. The parameter stays 0 when
		// it is missing or cannot be parsed.
		var args = str.Split (SPLIT_CHARS);
		if (args.Length <= 0) {
			return null;
		}

		var parameter = 0f;
		if (args.Length > 1) {
			float.TryParse (args [1], out parameter);
		}
		switch (args [0]) {
		case LINEAR:
			interpolator = new LinearInterpolator ();
			break;
		case SIN:
			interpolator = new SinInterpolator (parameter);
			break;
		case EASE_IN:
			interpolator = new EaseInInterpolator (parameter);
			break;
		case EASE_OUT:
			interpolator = new EaseOutInterpolator (parameter);
			break;
		case EASE_IN_OUT:
			interpolator = new EaseInOutInterpolator (parameter);
			break;
		default:
			// Unknown names get the default curve, which is cached under that unknown string.
			interpolator = sDefaultInterpolator;
			break;
		}
		// Only reached after a cache miss, so the key cannot already be present.
		sInterpolators.Add (str, interpolator);
		return interpolator;
	}
}

class LinearInterpolator : Interpolator
{
	public float Interpolate (float t)
	{
		return t;
	}
}

class SinInterpolator : Interpolator
{
	private float mPeriods;
	
	public SinInterpolator (float periods)
	{
		mPeriods = periods;
	}
	
	public float Interpolate (float t)
	{
		// Gives mPeriods full sine cycles over t from 0 to 1, ranging from −1 to 1 rather than
		// rising from 0 to 1.
		return Mathf.Sin (2 * Mathf.PI * t * mPeriods);
	}
}

class EaseInInterpolator : Interpolator
{
	private float mPower;
	
	public EaseInInterpolator (float power)
	{
		mPower = power;
	}
	
	public float Interpolate (float t)
	{
		return Mathf.Pow (t, mPower);
	}
}

class EaseOutInterpolator : Interpolator
{
	private float mPower;
	
	public EaseOutInterpolator (float power)
	{
		mPower = power;
	}
	
	public float Interpolate (float t)
	{
		// Mirror of ease-in. With power 2, t = 0.5 gives 1 − 0.25 = 0.75.
		return 1 - Mathf.Pow (1 - t, mPower);
	}
}

class EaseInOutInterpolator : Interpolator
{
	private float mPower;
	
	public EaseInOutInterpolator (float power)
	{
		mPower = power;
	}
	
	public float Interpolate (float t)
	{
		// Each half runs its own curve over a doubled t. With power 2, t = 0.25 gives 0.125 and t
		// = 0.75 gives 0.875; the two halves meet at 0.5.
		t *= 2;
		if (t <= 1) {
			return Mathf.Pow (t, mPower) * 0.5f;
		} else {
			return (2 - Mathf.Pow (2 - t, mPower)) * 0.5f;
		}
	}
}
