using UnityEngine;

/// <summary>
/// The game's numbers: scores, drop tips, the map's end grade and the coins of the store's packs.
/// </summary>
public class MathHelper
{
    public const int SCORE_PER_HIT = 10;
    public const int SCORE_PER_DROP = 20;
    public const int SCORE_PER_REMAIN = 50;
    //每个地图阶段的关卡数
    public const int LEVELS_PER_GRADE = 40;
    public const int MAX_GRADE = 4;

    //掉落提示：掉落数达到这些值时显示对应的提示
    static readonly int[] DROP_TIP_COUNTS = { 5, 8, 11, 15 };
    //商店各档位的金币数，按钮名为 1..6
    static readonly int[] BUY_COINS = { 100, 300, 600, 1200, 2500, 6000 };

    public static int GetScoreByHit(int count)
    {
        return count * SCORE_PER_HIT;
    }

    public static int GetScoreByDrop(int count)
    {
        return count * SCORE_PER_DROP;
    }

    public static int GetScoreByRemain(int count)
    {
        return count * SCORE_PER_REMAIN;
    }

    /// <returns>The tip for so many dropped bubbles, -1 for none.</returns>
    public static int GetDropTip(int count)
    {
        for (int i = DROP_TIP_COUNTS.Length - 1; i >= 0; i--)
        {
            if (count >= DROP_TIP_COUNTS[i])
            {
                return i;
            }
        }
        return -1;
    }

    /// <returns>How far up the map is open, 0..4; 4 shows the end image.</returns>
    public static int GetEndGrade(int maxLevel)
    {
        return Mathf.Clamp(maxLevel / LEVELS_PER_GRADE, 0, MAX_GRADE);
    }

    /// <returns>The coins of the pack whose button has this name, 0 for none.</returns>
    public static int GetBuyCoin(string buttonName)
    {
        int pack;
        if (int.TryParse(buttonName, out pack) && pack >= 1 && pack <= BUY_COINS.Length)
        {
            return BUY_COINS[pack - 1];
        }
        return 0;
    }
}
