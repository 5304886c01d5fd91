/*
 * Persistent manager that reads the level and daily reward tables from CSV resources and applies
 * level and item overrides set in the Inspector. It then starts the IAP, analytics and AppsFlyer
 * SDKs and loads the scene named LoadScene. A duplicate copy destroys its own GameObject in Awake.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Collections;

public class GameDataManager : MonoBehaviour
{
    public static GameDataManager instance;
    
    public Dictionary<int, int> levelDifficulty; //key:level  value:difficulty
    public Dictionary<int, int> levelPassRate; //key:level  value:passingRate
    public Dictionary<int, int> levelGold; //key:level  value:levelGoldConfigIndex
    public Dictionary<int, DailyRewardType> dailyReward; //key:index value:reward
    [HideInInspector]
    public int total_levels_count;
    private const string path = "CSV/leveldata";
    private const string dailyPath = "CSV/dailyReward";
    public int level;
    public int num;
    private readonly int[] iapID = new int[]{1,2,3,4,5,6};
    void Awake()
    {
        if (instance)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
        //读取关卡表中的配置数据
        ReadLevelTable data = new ReadLevelTable(path);
        levelDifficulty = data.levelDifficulty;
        levelPassRate = data.levelPassRate;
        levelGold =  data.levelGold;
        total_levels_count = LevelUtils.GetTotalLevelsCount();

        ReadDailyRewardTable data1 = new ReadDailyRewardTable(dailyPath);
        dailyReward = data1.dailyReward;
    }
    void Start()
    {
        // A nonzero level makes that level current and unlocks levels 0 through level inclusive.
        if (level > 0)
        {
            PrefsHelper.Instance.SetCurrentLevelId(level);
            for(int i = 0; i <= level; i++)
            {
                PrefsHelper.Instance.UnlockLevel(i);
            }
        }
        // A nonzero num sets the bomb and beam counts to the same value.
        if (num > 0)
        {
            Prefs.Instance.SetInt(PrefsKeyDef.BOMB_COUNT, num);
            Prefs.Instance.SetInt(PrefsKeyDef.BEAM_COUNT, num);
        }
		StartCoroutine(InitIAP());
		GameAnalyticsSDK.GameAnalytics.Initialize();
		InitAF();
        //切换到bootstrap场景
        SceneManager.LoadScene("LoadScene");
    }

	/// <summary>
	/// Start does not wait on this coroutine, so the scene load follows right after Init and the
	/// two-second wait delays nothing.
	/// </summary>
	private IEnumerator InitIAP() {
		GameIAPManager.Instance.Init (iapID);
		yield return new WaitForSeconds (2);
	}

	private void InitAF() {
		AppsFlyer.setAppsFlyerKey ("YOUR_APPSFLYER_DEV_KEY");
		AppsFlyer.setAppID ("YOUR_APP_ID");
		AppsFlyer.init ("YOUR_APPSFLYER_DEV_KEY","AppsFlyerTrackerCallbacks");
	}
}
