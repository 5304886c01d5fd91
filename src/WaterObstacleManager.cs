/*
 * Spreads water obstacles through the GameView grid. Spread walks rows upward from lastBusyRow
 * toward row 0 and calls SpreadFrom for each water bubble it finds; each successful call adds
 * water to one bubble. Spread stops altogether at the first bubble outside the viewport.
 * CheckBubbleSpreadable decides which bubbles may receive water, and Clamp keeps target cells
 * inside the columns.
 */
using UnityEngine;

public class WaterObstacleManager
{
    public GameView gameView { get; set; }

    public void Spread()
    {
        // A negative last busy row means no row is occupied, so nothing spreads.
        int row = gameView.lastBusyRow;
        if (row < 0)
            return;

        for (int r = row; r >= 0; --r)
        {
            for (int c = 0; c < gameView.colCount; ++c)
            {
                Bubble bubble = gameView.GetBubbleAtCell(r, c);
                if (bubble == null)
                    continue;

                // The whole spread ends here, not just this row.
                if (!gameView.IsBubbleInViewport(bubble.gameObject))
                {
                    return;
                }

                if (bubble.obstacles == null)
                    continue;

                BubbleObstacle obstacle = bubble.obstacles.Find((BubbleObstacle _) => _.GetType() == typeof(WaterObstacle));
                if (obstacle == null)
                    continue;

                // A successful spread ends this row's column scan, so each row yields at most one
                // new water bubble per call; the scan then continues with the row above.
                if (SpreadFrom(r, c))
                    break;
            }
        }
    }

    private bool SpreadFrom(int r, int c)
    {
        int[] delta = { 1, -1 };
        for (int d = 0; d < delta.Length; ++d)
        {
            int cL = c + delta[d];
            // Empty or blocked cells are skipped rather than ending the scan; for example, with c
            // 3 and 8 columns, columns 4 to 7 are tried first, then 2 down to 0.
            while(cL < gameView.colCount && cL >= 0)
            {
                Bubble leftBubble = gameView.GetBubbleAtCell(r, cL);
                if(leftBubble != null && CheckBubbleSpreadable(leftBubble))
                {
                    leftBubble.AddObstacle(typeof(WaterObstacle));
                    return true;
                }

                cL += delta[d];
            }
        }

        // If any bubble in row r + 1 already holds water, nothing is added and true is returned.
        for (int cd = 0; cd < gameView.colCount; ++cd)
        {
            Bubble belowLeftBubble = gameView.GetBubbleAtCell(r + 1, cd);
            if(belowLeftBubble != null && belowLeftBubble.obstacles != null)
            {
                if (belowLeftBubble.obstacles.Find((BubbleObstacle _) => _.GetType() == typeof(WaterObstacle)))
                {
                    return true;
                }
            }
        }
        // The offset at index 5 for this row's parity gives a start cell, and the scan moves right
        // from its column along its row.
        Vector2Int belowRight = Clamp(GameViewHelper.adjacentsOffset[r % 2, 5] + new Vector2Int(c, r));
        for (int cd = belowRight.x; cd < gameView.colCount; ++cd)
        {
            Bubble belowRightBubble = gameView.GetBubbleAtCell(belowRight.y, cd);
            if(belowRightBubble != null && CheckBubbleSpreadable(belowRightBubble))
            {
                belowRightBubble.AddObstacle(typeof(WaterObstacle));
                return true;
            }
        }
        // Same as above with offset index 4, scanning left from its column.
        Vector2Int belowLeft = Clamp(GameViewHelper.adjacentsOffset[r % 2, 4] + new Vector2Int(c, r));
        for (int cd = belowLeft.x; cd >= 0; --cd)
        {
            Bubble belowLeftBubble = gameView.GetBubbleAtCell(belowLeft.y, cd);
            if (belowLeftBubble != null && CheckBubbleSpreadable(belowLeftBubble))
            {
                belowLeftBubble.AddObstacle(typeof(WaterObstacle));
                return true;
            }
        }

        return false;
    }

    private bool CheckBubbleSpreadable(Bubble bubble)
    {
        if (bubble.obstacles == null)
            return true;

        // A bubble can take water only if none of its obstacles has priority 0 or below and none
        // is already water.
        BubbleObstacle blockPower = bubble.obstacles.Find(obstacle => !obstacle.combinable);
        BubbleObstacle water = bubble.obstacles.Find(obstacle => obstacle.GetType() == typeof(WaterObstacle));
        return blockPower == null && water == null;
    }

    Vector2Int Clamp(Vector2Int colRow)
    {
        colRow.x = Mathf.Clamp(colRow.x, 0, gameView.colCount - 1);
        // Columns are kept within 0 to colCount - 1, while rows are only held at 0 or above.
        colRow.y = Mathf.Max(colRow.y, 0);
        return colRow;
    }
}
