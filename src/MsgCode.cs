/*
 * Integer message codes, grouped into numeric bands by module. Core codes sit at 12–13 and
 * mini-window codes at 21–26. Info flow starts at 4100, ads are mostly 4300–4314 with a few
 * 3562–4726 values, and purchases run 4000–4009. Consent and localization run 4404–4410, gameplay
 * starts at 20001, and a game-model id sits at 30001. Every value in the class is distinct, so
 * each code names one message; a new code must avoid all existing values, including the gaps.
 */
using UnityEngine;

public class MsgCode {
    // core
    public const int MSG_ON_PAUSE = 12;
    public const int MSG_ON_RESUME = 13;

    // for MiniWindow
    public const int MSG_MINI_WINDOW_GAME_GET_REWARD = 21;
    public const int MSG_MINI_WINDOW_GAME_GET_ANSWER = 22;
    public const int MSG_MINI_WINDOW_NOTIFICATION = 23;
    public const int MSG_CHECK_MINI_WINDOW = 24;
    public const int MSG_CHECK_MINI_WINDOW_REWARD_GOT = 25;
    public const int MSG_FINISH_COLOR_AND_TURN_TO_RECOMMEND = 26;

    // for InfoFlow
    public const int MSG_ON_BACK_PRESSED_TO_EXIT_VIA_UNITY = 4100;
    public const int MSG_PLAY_VIDEO = 4101;
    public const int MSG_SHOW_GOLDEN_FINGER_VIA_UNITY = 4102;
    public const int MSG_EXIT_GAME_VIA_UNITY = 4103;
    public const int MSG_HANDLE_GOLDEN_FINGER_TO_UNITY = 4104;
    public const int MSG_START_CHECK_UPDATE_FROM_UNITY = 4105;
    /// <summary>
    /// 4106 is unused, between the update codes 4105 and 4107.
    /// </summary>
    public const int MSG_ON_CHECK_UPDATE_TO_UNITY = 4107;
    public const int MSG_BROWSE_MARKET_VIA_UNITY = 4108;
    public const int MSG_SEND_FEEDBACK_VIA_UNITY = 4109;
    public const int MSG_TURN_TO_GP_VIA_UNITY = 4110;
    public const int MSG_SEND_FEEDBACK_TEXT_VIA_UNITY = 4111;
    public const int MSG_OPEN_INFO_FLOW = 4112;
    public const int MSG_SET_INFO_FLOW_OUTSIDE_ENABLE = 4113;
    public const int MSG_INFO_FLOW_ACCEPT = 4114;
    public const int MSG_RESULT_INFO_FLOW_PERMISSION = 4115;

    // for AdModule
    public const int AD_MODULE_DEFAULT = 3562;
    /// <summary>
    /// These ad module values sit outside the 4300 message band. FAIL_DIALOG_CLOSE (4726) is
    /// declared before the lower PASS_DIALOG_NEXT (4724), so order in the file does not follow
    /// value.
    /// </summary>
    public const int AD_MODULE_FAIL_DIALOG_CLOSE = 4726;
    public const int AD_MODULE_PASS_DIALOG_NEXT = 4724;

    public const int AD_MODULE_BANNER = 4540;

    /// <summary>
    /// The load, show and hide codes run consecutively from 4300 to 4302, followed by the
    /// rewarded-video state and show codes at 4303–4304.
    /// </summary>
    public const int MSG_START_LOAD_AD = 4300;
    public const int MSG_START_SHOW_AD = 4301;
    public const int MSG_START_HIDE_AD = 4302;

    public const int MSG_CHECK_REWARDED_VIDEO_STATE = 4303;
    public const int MSG_START_SHOW_REWARDED_VIDEO = 4304;

    /// <summary>
    /// The NOTIFY_TO_UNITY codes continue the same band from 4305 to 4314 without gaps.
    /// </summary>
    public const int MSG_NOTIFY_TO_UNITY_AD_MODULE_LOADED = 4305;
    public const int MSG_NOTIFY_TO_UNITY_AD_MODULE_SHOWN = 4306;
    public const int MSG_NOTIFY_TO_UNITY_AD_MODULE_CLOSED = 4307;

    public const int MSG_NOTIFY_TO_UNITY_REWARDED_VIDEO_READY = 4308;
    public const int MSG_NOTIFY_TO_UNITY_REWARDED_VIDEO_STARTED = 4309;
    public const int MSG_NOTIFY_TO_UNITY_REWARDED_VIDEO_FINISHED = 4310;
    public const int MSG_NOTIFY_TO_UNITY_REWARDED_VIDEO_ERROR = 4311;
    public const int MSG_NOTIFY_TO_UNITY_REWARDED_VIDEO_CANCEL = 4312;

    public const int MSG_NOTIFY_TO_UNITY_FB_FAKE_BANNER_CLOSE = 4313;
    public const int MSG_NOTIFY_TO_UNITY_SHOW_RESUME_GAME_INTERSTITIAL = 4314;

    // for IapModule
    public const int MSG_CODE_START_IAP = 4000;
    public const int MSG_GP_INVENTORY_QUERIED = 4001;
    public const int MSG_GP_VERIFYING = 4002;
    public const int MSG_GP_PURCHASE_VERIFY_SUCCEED = 4003;
    public const int MSG_GP_START_PURCHASE = 4004;
    public const int MSG_IAP_NOTIFY_PURCHASE_TO_UNITY = 4005;
    public const int MSG_IAP_START_QUERY = 4006;
    public const int MSG_GP_PURCHASED = 4007;
    public const int MSG_SHOW_PAY_FAIL_DIALOG = 4008;
    public const int MSG_IAP_SHOW_SUBS = 4009;

    // for GdprModule
    public const int MSG_GDPR_CHECK = 4404;
    public const int MSG_GDPR_NOTIFY_TO_UNITY_CHECK_RESULT = 4405;
    public const int MSG_GDPR_ON_SIGN_AGREEMENT_DIALOG_SHOW = 4406;
    public const int MSG_GDPR_AGREE = 4407;
    public const int MSG_GDPR_DISAGREE = 4408;
    public const int MSG_GDPR_NOTIFY_TO_UNITY_DISAGREE_RESULT = 4409;

    // LocalizationModule
    public const int MSG_LOCALIZATION_SET_USER_LANGUAGE = 4410;

    // for GamePlayModule
    public const int MSG_START_MIDDLE_LEVEL = 20001;
    public const int MSG_START_CROSSWORD = 20002;
    public const int MSG_COMPLETE_CROSSWORD = 20003;
    public const int MSG_NOTIFY_SOURCE_DATA_CHANGED = 20004;
    public const int MSG_SET_EXTRA_WORDS = 20005;
    public const int MSG_ON_DAILY_CHALLENGE_COMPLETE_SHOW = 20006;
    public const int MSG_ON_DAILY_CHALLENGE_COMPLETE_HIDE = 20007;
    public const int MSG_DAILY_CHALLENGE_START_GAME = 20008;
    /// <summary>
    /// 20009 is skipped between 20008 and 20010.
    /// </summary>
    public const int MSG_DAILY_CHALLENGE_GUIDE_HOME = 20010;
    public const int MSG_DAILY_CHALLENGE_GUIDE_MAIN = 20011;
    //第二组
    public const int MSG_TO_HOME_MINI_WINDOW_GAME_GET_REWARD = 20012;
    public const int MSG_TO_HOME_MINI_WINDOW_GAME_GET_ANSWER = 20013;
    public const int MSG_TO_HOME_MINI_WINDOW_NOTIFICATION = 20014;

    // for GameModel
    public const int GAME_MODEL_ID = 30001;
}
