/*
 * Level asset storing the move count, star thresholds and a row-major grid of staged bubble
 * models. Instantiate clones the asset and resolves each cell through BubbleModel.Instantiate. It
 * then adds Slime to a random number of cells, between slimeRandomMin and slimeRandomMax, chosen
 * from the cells that can take it. ConvertTo1D and ConvertTo2D map between (column, row) and the
 * flat index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelModel : ScriptableObject
{
    public int moves;
    //列数
    public int colCount = 11;
    public int[] stars;
	public int slimeRandomMin;
	public int slimeRandomMax;

	public BubbleModel[] stagedBubbles;

	public static LevelModel CreateRandomLevel(int rowCount, int colCount = 11) {
		LevelModel model = ScriptableObject.CreateInstance<LevelModel>();
		model.moves = 30;
		model.colCount = colCount;
		model.stars = new int[] {100, 200, 500};
		model.stagedBubbles = new BubbleModel[rowCount * colCount];
		for (int r = 0; r < rowCount; r++) {
			for (int c = 0; c < colCount; c++) {
				model.stagedBubbles[r * colCount + c] = BubbleModel.CreateRandomStagedBubbleModel();
			}
		}
		return model;
	}

	public LevelModel Instantiate() {
		LevelModel lvl = UnityEngine.Object.Instantiate(this);
		// A move count of zero becomes 99 on the clone.
		if (lvl.moves == 0) {
			lvl.moves = 99;
		}
		List<int> slimeRandomIndexes = new List<int> ();
		// Integer division drops any trailing partial row.
		for (int i = 0; i < this.stagedBubbles.Length / colCount; i++) {
			for(int j = 0; j < colCount; j++) {
				int index = ConvertTo1D (new Vector2Int (j, i), colCount);
				BubbleModel instantiatedModel = this.stagedBubbles [index] == null ? null : this.stagedBubbles [index].Instantiate ();
				lvl.stagedBubbles [index] = instantiatedModel;
				if (instantiatedModel != null) {
					bool hasSlime = false;
					if (instantiatedModel.specialEffectTypes != null) {
						for (int j1 = 0; j1 < instantiatedModel.specialEffectTypes.Length; j1++) {
							if (instantiatedModel.specialEffectTypes [j1] == BubbleModel.SpecialEffectType.Slime) {
								hasSlime = true;
								break;
							}
						}
					}
					// Eligible cells lack Slime and are not exactly one Stone or Diamond; cells
					// with no effects or several effects also qualify.
					if(!hasSlime) {
						if (instantiatedModel.specialEffectTypes.Length != 1 || BubbleModel.IsObstacleCombinable (instantiatedModel.specialEffectTypes [0])) {
							slimeRandomIndexes.Add (index); //将可以添加域具的气泡添加进来，因为已经有头具的气泡不能再加域具
						}
					}
				}
			}
		}
		// Nothing is added unless min is positive and not above max.
		if (slimeRandomMin > 0 && slimeRandomMin <= slimeRandomMax) {
			//加入随机域具
			int n = UnityEngine.Random.Range (slimeRandomMin, slimeRandomMax + 1);
			List<int> stack = RandomUtils.CreateStack (slimeRandomIndexes.ToArray ());	
			for (int i = 0; i < n; i++) {
				int index = RandomUtils.RandomDrawFromStack (stack);
				lvl.stagedBubbles [index].AddObstacle(BubbleModel.SpecialEffectType.Slime);
				Debug.Log ("Add Slime to " + index);
			}
		}
		return lvl;
	}

	public static Vector2Int ConvertTo2D(int index1d, int colCount) {
		// Index 25 with 11 columns is column 3, row 2.
		return new Vector2Int (index1d % colCount, index1d / colCount);
	}

	public static int ConvertTo1D(Vector2Int index2d, int colCount) {
		return index2d.y * colCount + index2d.x;
	}
}
