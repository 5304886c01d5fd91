/*
 * Describes one bubble cell as colors plus special effects, and turns such a description into a
 * concrete one. Instantiate drops None effects and rolls extra effects from per-effect percentage
 * rates. It then empties the colors if a Stone or Diamond is present, or else picks one or two of
 * randomColors through a cached combination list, or else copies colors. Color masks use bit c-1
 * for each real color, and effects above None take bits 8 and up in the string form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class BubbleModel
{
	public enum Color
	{
		Random = 0,
		Blue = 1,
		Green = 2,
		Red = 3,
		Yellow = 4,
		Purple = 5,
		Orange = 6
	}
	public enum SpecialEffectType
	{
		None = 0,
		Chain = 1,
		Slime = 2,
		Stone = 3,
		Diamond = 4,
		Water = 5
	}

	/// <summary>
	/// Keyed by the color mask of randomColors, so arrays holding the same set of colors share one
	/// cached sequence.
	/// </summary>
	private static Dictionary<int, IEnumerable<Color[]>> _randomColorsCombinationsCache = new Dictionary<int, IEnumerable<Color[]>> ();
	public Color[] colors;
	public Color[] randomColors;
	public SpecialEffectType[] specialEffectTypes;
	/// <summary>
	/// Entry i is a percent chance, compared against a draw of 0 to 99, of adding effect i+1.
	/// </summary>
	public int[] specialEffectTypesRate;

	public int colorMask {
		get {
			return GetColorMask (this.colors);
		}
	}

	public string ToBitMaskString () {
		int bitMask = this.colorMask;
		foreach(var effect in this.specialEffectTypes) {
			if(effect != SpecialEffectType.None) {
				// Chain (1) maps to bit 8 and Water (5) to bit 12; for example, Red with Slime
				// gives 4 | 512 = 516.
				bitMask |= 1 << ((int) effect - 1 + 8);
			}
		}
		return bitMask.ToString ();
	}

	/// <summary>
	/// Each call copies into a new array one longer; specialEffectTypes must be non-null here.
	/// </summary>
	public void AddObstacle(SpecialEffectType obstacle) {
		SpecialEffectType[] arr = specialEffectTypes;
		specialEffectTypes = new SpecialEffectType[arr.Length + 1];
		arr.CopyTo (specialEffectTypes, 0);
		specialEffectTypes [specialEffectTypes.Length - 1] = obstacle;
	}

	public static BubbleModel CreateRandomBubbleModel(Color[] colorRange = null) {
		BubbleModel model = new BubbleModel ();
		model.colors = new Color[1];
		if(colorRange == null || colorRange.Length == 0) {
			// Range's upper bound is exclusive for ints, so with seven enum values this picks 1 to
			// 6 and never Random (0).
			model.colors [0] = (Color) UnityEngine.Random.Range (1, System.Enum.GetValues (typeof (Color)).Length);
		} else {
			model.colors [0] = colorRange [UnityEngine.Random.Range (0, colorRange.Length)];
		}
		//创建一个默认的障碍物
		model.specialEffectTypes = new SpecialEffectType [1];
		return model;
	}

	public static BubbleModel CreateRandomStagedBubbleModel()
	{
		BubbleModel model = new BubbleModel ();
		// n is 1 or 2; with two colors, the loop redraws the second until it differs from the
		// first.
		int n = UnityEngine.Random.Range (1, 3);
		model.colors = new Color[n];
		for (int i = 0; i < n; i++) {
			Color c;
			do {
				c = (Color)UnityEngine.Random.Range (1, System.Enum.GetValues (typeof(Color)).Length);
			} while(n == 2 && i > 0 && c == model.colors [i-1]);
			model.colors [i] = c;
		}
		// The draw covers 0 to 5, so None is a possible result.
		model.specialEffectTypes = new SpecialEffectType[] { (SpecialEffectType) UnityEngine.Random.Range (0, System.Enum.GetValues (typeof(SpecialEffectType)).Length) };
		return model;
	}

	private static IEnumerable<Color[]> GetRandomColorsCombinations(Color[] randomColors) {
		int maskOfRandomColors = GetColorMask (randomColors);
		IEnumerable<Color[]> combinations;
		if(!_randomColorsCombinationsCache.TryGetValue (maskOfRandomColors, out combinations)) {
			var list = new List<Color> (randomColors);
			// Concat is deferred, so the cached value is re-enumerated at each use rather than
			// stored as a list.
			combinations = list.Combinations (2).Concat (list.Combinations (1));
			_randomColorsCombinationsCache.Add (maskOfRandomColors, combinations);
		}		
		return combinations;
	}

	private static int GetColorMask(Color[] colors) {
		int colorMask = 0;
		foreach (var c in colors) {
			// Random carries no bit, so a mask of 0 means no concrete color.
			if (c != Color.Random) {
				colorMask |= 1 << ((int) c - 1);
			}
		}		
		return colorMask;
	}

    /// <summary>
    /// 实例化， 即将随机颜色实例化为某个颜色集合
    /// </summary>
    /// <returns>实例化后的颜色集合</returns>
    public BubbleModel Instantiate()
    {
		// A model without colors counts as an empty cell and yields null.
		if (colors == null || colors.Length == 0)
			return null;
        BubbleModel model = new BubbleModel();
        //初始化随机的特殊效果
        model.specialEffectTypes = null;
        if (specialEffectTypes != null)
        {
            List<SpecialEffectType> list = new List<SpecialEffectType>();
            for (int i = 0; i < specialEffectTypes.Length; i++)
            {
                if (specialEffectTypes[i] != SpecialEffectType.None)
                    list.Add(specialEffectTypes[i]);
            }
            model.specialEffectTypes = list.ToArray();

        }
        //随机产生特殊气泡
        if (model.specialEffectTypes == null)
            model.specialEffectTypes = new SpecialEffectType[0];
        if (specialEffectTypesRate != null && specialEffectTypesRate.Length > 0)
        {
            List<SpecialEffectType> types = new List<SpecialEffectType>(model.specialEffectTypes);
            for (int i = 0; i < specialEffectTypesRate.Length; i++)
            {
                // A rate of 30 adds the effect on 30 of 100 draws, a rate of 0 never adds it, and
                // 100 always does.
                if (UnityEngine.Random.Range(0, 100) < specialEffectTypesRate[i])
                {
                    // Rate index 0 maps to Chain, because None is skipped.
                    types.Add((SpecialEffectType)(i + 1));
                }
            }
            model.specialEffectTypes = types.ToArray();
        }

		bool noneSpecialEffect = true;
		if (model.specialEffectTypes != null) {
			foreach (var effect in model.specialEffectTypes) {
				// A Stone or Diamond cell ends up with no colors, matching the pair that
				// IsObstacleCombinable rejects.
				if (effect == SpecialEffectType.Diamond || effect == SpecialEffectType.Stone) {
					noneSpecialEffect = false;
					break;
				}
			}
		}

		if (noneSpecialEffect) {
			if (colors != null) {
				if (randomColors != null && randomColors.Length > 0) {
					var combinations = GetRandomColorsCombinations (randomColors);
					// ToArray and Count each enumerate the cached sequence, and the pick is
					// uniform over all of its entries.
					var target = combinations.ToArray () [UnityEngine.Random.Range (0, combinations.Count ())];
					model.colors = new Color[target.Count ()];
					int i = 0; 
					foreach (var clr in target) {
						model.colors [i++] = clr;
					}
				} else {
					model.colors = new Color[colors.Length];
					colors.CopyTo (model.colors, 0);
				}
			}
		} else {
			model.colors = new Color[0];
		}
        return model;
    }

	/// <summary>
	/// Returns true for every effect except Diamond and Stone, None included.
	/// </summary>
	public static bool IsObstacleCombinable(SpecialEffectType obstacle) {
		return (obstacle != SpecialEffectType.Diamond 
			&& obstacle != SpecialEffectType.Stone);
	}

    /// <summary>
    /// Random and any value outside the enum fall back to blue.
    /// </summary>
    public static UnityEngine.Color ColorToUnityColor(Color color)
    {

        switch (color)
        {
            case Color.Random:
                return UnityEngine.Color.blue;
            case Color.Blue:
                return UnityEngine.Color.blue;
            case Color.Green:
                return UnityEngine.Color.green;
            case Color.Red:
                return UnityEngine.Color.red;
            case Color.Yellow:
                return UnityEngine.Color.yellow;
            case Color.Purple:
                return new UnityEngine.Color(160f / 255, 32 / 255f, 240 / 255f);
            case Color.Orange:
                return new UnityEngine.Color(1, 165 / 255f, 0);
        }
        return UnityEngine.Color.blue;
    }
}
