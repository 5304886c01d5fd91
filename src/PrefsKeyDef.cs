/// <summary>
/// Holds the PlayerPrefs key names used with Prefs. Each PREFIX constant is completed by appending
/// a level id, so the stars key for level 7 is the prefix followed by 7. Keys must stay distinct,
/// because stored values and listeners are matched by the exact key string.
/// </summary>
public class PrefsKeyDef
{
    public const string COINS_NUM = "coins_num";
    public const string CURRENT_LEVEL_ID = "current_level_id";
    public const string MAX_UNLOCKED_LEVEL_ID = "max_unlocked_level_id";

    public const string IS_LEVEL_UNLOCKED_PREFIX = "is_level_unlocked_";
    public const string LEVEL_STARS_PREFIX = "level_stars_";
    public const string LEVEL_SCORE_PREFIX = "level_score_";
    public const string BOMB_COUNT = "bomb_count";
    public const string BEAM_COUNT = "beam_count";

    public const string LEVEL_RECORD_PREFIX = "level_record_";
    public const string LEVEL_REWARDGET_PREFIX = "level_rewardGet_";


    public const string BGM_MUTE = "bgm_mute";
    public const string SOUND_MUTE = "sound_mute";

    public const string DAILY_REWARD = "daily_reward";
    public const string DAILY_REWARD_COUNT = "daily_reward_count";
    public const string DAILY_REWARD_START = "daily_reward_start";
}
