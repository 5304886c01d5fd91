/*
 * ReadRows splits the TextAsset into lines, skips the header and blank lines and parses every
 * comma field as an int; the constructor files columns 1..3 under column 0. ReadDailyRewardTable
 * reads its rows the same way.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level table (CSV: level,difficulty,passRate,gold) from Resources.
/// </summary>
public class ReadLevelTable
{
    public Dictionary<int, int> levelDifficulty = new Dictionary<int, int>();
    public Dictionary<int, int> levelPassRate = new Dictionary<int, int>();
    public Dictionary<int, int> levelGold = new Dictionary<int, int>();

    public ReadLevelTable(string path)
    {
        foreach (int[] row in ReadRows(path))
        {
            // A repeated level id keeps the values of its last row.
            levelDifficulty[row[0]] = row[1];
            levelPassRate[row[0]] = row[2];
            levelGold[row[0]] = row[3];
        }
        Debug.Log("ReadLevelTable: " + levelGold.Count + " levels from " + path);
    }

    //CSV 的数据行（第一行是表头）
    public static List<int[]> ReadRows(string path)
    {
        var rows = new List<int[]>();
        string[] lines = Resources.Load<TextAsset>(path).text.Split('\n');
        for (int i = 1; i < lines.Length; i++)
        {
            string line = lines[i].Trim();
            if (line.Length > 0)
            {
                // A field that is not a whole number makes int.Parse throw; a row with fewer than
                // four fields throws in the constructor.
                rows.Add(System.Array.ConvertAll(line.Split(','), int.Parse));
            }
        }
        return rows;
    }
}
