/*
 * Keeps its progress in prefs as the date of the last collect and the number of days collected.
 * GetCollectedDays turns a full week back to 0 once a new day has come, and UpdateDays gives each
 * item state 0 for collected, 2 for the day to collect now, 1 otherwise.
 */
using UnityEngine;

/// <summary>
/// The week of daily rewards (DayRewardControl items named 1..7): the days collected, today's day to collect once a
/// day, and the days to come. After the seventh day the week starts again.
/// </summary>
public class DailyRewardDialog : Dialog
{
    public const int DAYS = 7;

    DayRewardControl[] mDays;

    public override void OnShow()
    {
        base.OnShow();
        mDays = GetComponentsInChildren<DayRewardControl>();
        UpdateDays();
    }

    bool IsCollectedToday()
    {
        return Prefs.Instance.GetString(PrefsKeyDef.DAILY_REWARD, string.Empty) == TimeHelper.GetDateNow();
    }

    int GetCollectedDays()
    {
        int count = Prefs.Instance.GetInt(PrefsKeyDef.DAILY_REWARD_COUNT, 0);
        // Example: count 7, last collected yesterday, gives 0, so the next Collect pays day 1;
        // count 7 collected today stays 7, so every day still shows collected.
        return count >= DAYS && !IsCollectedToday() ? 0 : count;
    }

    void UpdateDays()
    {
        int collected = GetCollectedDays();
        bool today = IsCollectedToday();
        foreach (DayRewardControl day in mDays)
        {
            // An item whose name is not a whole number makes int.Parse throw.
            int index = int.Parse(day.name);
            // Example: 2 collected, not today: days 1 and 2 get 0, day 3 gets 2, days 4..7 get 1;
            // once collected today, day 3 also gets 1.
            day.Show(index <= collected ? 0 : (index == collected + 1 && !today ? 2 : 1));
        }
    }

    public override void OnClick(GameObject go)
    {
        base.OnClick(go);
        switch (go.name)
        {
            case "Button1":
                Collect();
                break;
            case "Exit":
                Dismiss();
                break;
        }
    }

    void Collect()
    {
        if (IsCollectedToday())
        {
            return;
        }
        // The table must hold this day (1..7), or the dailyReward lookup throws.
        int day = GetCollectedDays() + 1;
        Prefs.Instance.SetString(PrefsKeyDef.DAILY_REWARD, TimeHelper.GetDateNow());
        Prefs.Instance.SetInt(PrefsKeyDef.DAILY_REWARD_COUNT, day);
        Prefs.Instance.SetBool(PrefsKeyDef.DAILY_REWARD_START, true);
        PrefsHelper.Instance.AddCoins(GameDataManager.instance.dailyReward[day].num1, true);
        UpdateDays();
    }
}
