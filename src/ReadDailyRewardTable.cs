using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The daily reward table (CSV: day,num1) from Resources, days 1..7.
/// </summary>
public class ReadDailyRewardTable
{
    public Dictionary<int, DailyRewardType> dailyReward = new Dictionary<int, DailyRewardType>();

    public ReadDailyRewardTable(string path)
    {
        foreach (int[] row in ReadLevelTable.ReadRows(path))
        {
            dailyReward[row[0]] = new DailyRewardType { num1 = row[1] };
        }
        Debug.Log("ReadDailyRewardTable: " + dailyReward.Count + " days from " + path);
    }
}
