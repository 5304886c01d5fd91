/*
 * Converts between positions and cells of a hexagonal bubble grid with radius r, where odd rows
 * are shifted right by r and rows are r·√3 apart. LocateBubble maps a Transform or a point into
 * the reference's local space and picks a candidate cell from rectangles. It moves to the row
 * above when the point falls in one of the slanted top corners of that rectangle.
 * GetCellCenterWorldPosition does the inverse for a cell's center.
 */
using System;
using UnityEngine;

public class GameViewHelper
{
    /// <summary>
    /// The first index is the row parity (0 for even, 1 for odd), and each row lists the six
    /// (column, row) offsets to neighboring cells.
    /// </summary>
    public static readonly Vector2Int[,] adjacentsOffset = {
        {
            new Vector2Int (1, 0),
            new Vector2Int (0, -1),
            new Vector2Int (-1, -1),
            new Vector2Int (-1, 0),
            new Vector2Int (-1, 1),
            new Vector2Int (0, 1)
        },
        {
            new Vector2Int (1, 0),
            new Vector2Int (1, -1),
            new Vector2Int (0, -1),
            new Vector2Int (-1, 0),
            new Vector2Int (0, 1),
            new Vector2Int (1, 1)
        }
    };

    public static Vector2Int LocateBubble (Transform bubble, Transform reference, float radius) {
        // With r = 1: halfH ≈ 0.577, width 2, row height ≈ 1.732, and corner slope dtMax ≈ 0.577.
        var halfH = (float) Math.Tan (Mathf.PI/6) * radius;
        var width = radius * 2;
        var height = halfH * 3;

        var dtMax = halfH / (width / 2);
        var topY = radius / (float) Math.Cos (Mathf.PI/6) - radius;

        Vector3 vec = reference.InverseTransformPoint (bubble.position);
        float refX = vec.x;
        float refY = -(vec.y - topY);
        // The int cast truncates toward zero, so small negative offsets still give row or column
        // 0.
        var rowFromTop = (int) (refY / height)/*行号*/;
        int colFromLeft;
        bool isOdd = (rowFromTop % 2 == 1);
        if (isOdd)
            colFromLeft = (int) ((refX - width / 2) / width);
        else
            colFromLeft = (int) (refX / width);

        var y = refY - rowFromTop * height;
        double x;
        if (isOdd)
            x = refX - colFromLeft * width - width / 2;
        else
            x = refX - colFromLeft * width;

        // y grows downward within the row, so this is the top-left triangle: the cell up-left,
        // which on even rows is one column to the left.
        if (y < -dtMax * x + halfH) {
            //偏右上
            rowFromTop--;
            if (!isOdd) {
                //奇数行
                colFromLeft--;
            }
        } else if (y < dtMax * x - halfH) {
            //偏左上
            rowFromTop--;
            // The top-right triangle gives the cell up-right, which on odd rows is one column
            // further right.
            if (isOdd) {
                //偶数行
                colFromLeft++;
            }
        }
        return new Vector2Int (colFromLeft, rowFromTop);
    }

    /// <summary>
    /// Uses the same arithmetic as the Transform overload, but takes a world point directly.
    /// </summary>
    public static Vector2Int LocateBubble (Vector3 pos, Transform reference, float radius) {
        var halfH = (float) Math.Tan (Mathf.PI / 6) * radius;
        var width = radius * 2;
        var height = halfH * 3;

        var dtMax = halfH / (width / 2);
        var topY = radius / (float) Math.Cos (Mathf.PI / 6) - radius;

        Vector3 vec = reference.InverseTransformPoint(pos);
        float refX = vec.x;
        float refY = -(vec.y - topY);
        var rowFromTop = (int) (refY / height)/*行号*/;
        int colFromLeft;
        bool isOdd = (rowFromTop % 2 == 1);
        if(isOdd)
            colFromLeft = (int) ( (refX - width / 2) / width);
        else
            colFromLeft = (int) (refX / width);

        var y = refY - rowFromTop * height;
        double x;
        if(isOdd)
            x = refX - colFromLeft * width - width / 2;
        else
            x = refX - colFromLeft * width;

        if (y < -dtMax * x + halfH) {
            //偏右上
            rowFromTop--;
            if(!isOdd) {
                //奇数行
                colFromLeft--;
            }
        } else if (y < dtMax * x - halfH) {
            //偏左上
            rowFromTop--;
            if(isOdd) {
                //偶数行
                colFromLeft++;
            }
        }
        return new Vector2Int (colFromLeft, rowFromTop);
    }

    public static Vector2 GetCellCenterWorldPosition(Transform reference, int rowFromTop, int colFromLeft, float radius)
    {
        var height = 2 * radius * (float) Math.Cos (Mathf.PI/6);

        // With r = 1, row 1 and column 2, the local center is (1 + 4 + 1, −1.732 − 1) = (6,
        // −2.73).
        Vector2 localPos = new Vector3((rowFromTop%2!=0?radius:0) + colFromLeft * 2 * radius + radius, -height * rowFromTop- radius);

        return reference.TransformPoint(new Vector3(localPos.x, localPos.y, 0));
    }
}
