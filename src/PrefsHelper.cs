/*
 * Stores game progress through the shared Prefs instance: coins, the current and highest unlocked
 * level, per-level unlock flags, best scores and star counts. Per-level keys are built by
 * appending the level id to a PrefsKeyDef prefix. SetLevelScore ties these together: it saves a
 * better score, derives stars from the level's thresholds and unlocks the next level. The listener
 * methods pass the same keys on to Prefs, so a listener fires whenever its key is written.
 */
using UnityEngine;

public class PrefsHelper
{
    public static PrefsHelper sInstance;
    public static PrefsHelper Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new PrefsHelper();
            }
            return sInstance;
        }
    }

    public void AddCoins(int num, bool showDialog = false)
    {
        // num is added as given, so a negative value lowers the balance.
        int curCoins = GetCoins() + num;
        Prefs.Instance.SetInt(PrefsKeyDef.COINS_NUM, curCoins);

        if(showDialog)
            RewardDialog.Show(num,0);
    }

    /// <summary>
    /// Returns false and writes nothing when the balance is too low. For example, with 30 coins,
    /// subtracting 50 fails and subtracting 30 leaves 0.
    /// </summary>
    public bool MinusCoins(int num)
    {
        if(GetCoins() < num)
        {
            return false;
        }

        Prefs.Instance.SetInt(PrefsKeyDef.COINS_NUM, GetCoins() - num);
        return true;
    }

    public int GetCoins()
    {
        return Prefs.Instance.GetInt(PrefsKeyDef.COINS_NUM, 0);
    }

    public void AddCoinssNumListener(System.Action<string> action)
    {
        Prefs.Instance.AddOnValueChangeListener(PrefsKeyDef.COINS_NUM, action);
    }

    public void RemoveCoinsNumListener(System.Action<string> action)
    {
        Prefs.Instance.RemoveOnValueChangeListener(PrefsKeyDef.COINS_NUM, action);
    }

    public int GetCurrentLevelId()
    {
        return Prefs.Instance.GetInt(PrefsKeyDef.CURRENT_LEVEL_ID, 0);
    }

    public void SetCurrentLevelId(int levelId)
    {
        Prefs.Instance.SetInt(PrefsKeyDef.CURRENT_LEVEL_ID, levelId);
    }

    public int GetMaxUnlockedLevelId()
    {
        return Prefs.Instance.GetInt(PrefsKeyDef.MAX_UNLOCKED_LEVEL_ID, 0);
    }

    public void UnlockLevel(int levelId)
    {
        int unlockId = GetMaxUnlockedLevelId();
        // This only ever raises the maximum. For example, with max 3, unlocking 5 sets max 5 and
        // the flag for level 5 but not for level 4, and unlocking 2 changes nothing.
        if (unlockId < levelId)
        {
            Prefs.Instance.SetInt(PrefsKeyDef.MAX_UNLOCKED_LEVEL_ID, levelId);
            string prefsKey = PrefsKeyDef.IS_LEVEL_UNLOCKED_PREFIX + levelId;
            Prefs.Instance.SetBool(prefsKey, true);
        }
    }

    public void AddUnlockLevelListener(int levelId, System.Action<string> action)
    {
        string prefsKey = PrefsKeyDef.IS_LEVEL_UNLOCKED_PREFIX + levelId;
        Prefs.Instance.AddOnValueChangeListener(prefsKey, action);
    }

    public void RemoveUnlockLevelListener(int levelId, System.Action<string> action)
    {
        string prefsKey = PrefsKeyDef.IS_LEVEL_UNLOCKED_PREFIX + levelId;
        Prefs.Instance.RemoveOnValueChangeListener(prefsKey, action);
    }

    public bool isLevelUnlocked(int levelId)
    {
        string prefsKey = PrefsKeyDef.IS_LEVEL_UNLOCKED_PREFIX + levelId;
        // A missing flag counts as unlocked only for level 0.
        return Prefs.Instance.GetBool(prefsKey, levelId == 0);
    }

    private void SetLevelStarsNum(int levelId, int starsNum, bool coverable = false)
    {
        string prefsKey = PrefsKeyDef.LEVEL_STARS_PREFIX + levelId;
        int oldNum = Prefs.Instance.GetInt(prefsKey, 0);
        // Stars are written when they go up, and when they go down only if coverable is true. For
        // example, old 2 and new 3 is written, while old 3 and new 1 is kept.
        if(oldNum < starsNum || (oldNum > starsNum && coverable))
        {
            Prefs.Instance.SetInt(prefsKey, starsNum);
        }
    }

    public void AddStarsNumListener(int levelId, System.Action<string> action)
    {
        string prefsKey = PrefsKeyDef.LEVEL_STARS_PREFIX + levelId;
        Prefs.Instance.AddOnValueChangeListener(prefsKey, action);
    }

    public void RemoveStarsNumListener(int levelId, System.Action<string> action)
    {
        string prefsKey = PrefsKeyDef.LEVEL_STARS_PREFIX + levelId;
        Prefs.Instance.RemoveOnValueChangeListener(prefsKey, action);
    }


    public int GetLevelStarsNum(int levelId, int starsNum)
    {
        string prefsKey = PrefsKeyDef.LEVEL_STARS_PREFIX + levelId;
        return Prefs.Instance.GetInt(prefsKey, 0);
    }

    public void SetLevelScore(int levelId, int score)
    {
        string prefsKey = PrefsKeyDef.LEVEL_SCORE_PREFIX + levelId;
        int oldVal = Prefs.Instance.GetInt(prefsKey, 0);
        // Nothing happens unless the score beats the stored best, so stars and the next unlock
        // change only on improvement.
        if (score > oldVal)
        {
            Prefs.Instance.SetInt(prefsKey, score);

            LevelModel model = LevelUtils.LoadLevel(levelId);
            if(model != null && model.stars != null)
            {
                int starsNum = 0;
                // One star is given for each threshold met among the first three. For example,
                // thresholds 100, 200 and 300 with a score of 250 give 2 stars.
                for(int i = 0; i < Mathf.Min(model.stars.Length, 3); ++i)
                {
                    starsNum += score >= model.stars[i] ? 1 : 0;
                }
                SetLevelStarsNum(levelId, starsNum);
            }

            UnlockLevel(levelId + 1);
        }
    }

    public int GetLevelScore(int levelId)
    {
        string prefsKey = PrefsKeyDef.LEVEL_SCORE_PREFIX + levelId;
        return Prefs.Instance.GetInt(prefsKey, 0);
    }
}
