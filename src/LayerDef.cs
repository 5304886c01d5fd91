/*
 * String names of UI layers and dialogs, kept as constants so callers share one spelling of each
 * name.
 */
using UnityEngine;

public class LayerDef {
    // layers
    public const string LAYER_MAP = "Map";
    public const string LAYER_GAME = "Game";
    /// <summary>
    /// LAYER_COMPLETE is the one constant whose value, "CompleteWindow", does not match its own
    /// name, so a search by name and a search by value give different results here.
    /// </summary>
    public const string LAYER_COMPLETE = "CompleteWindow";
    public const string LAYER_QUITGAMEDIALOG = "QuitGameDialog";
    public const string LAYER_RESTARTGAMEDIALOG = "RestartGameDialog";
    public const string LAYER_LOADGAME = "LoadGame";
    public const string LAYER_FAILEDDIALOG = "FailedDialog";
    public const string LAYER_GETINGAMEDIALOG = "GetInGameDialog";
    public const string LAYER_GAMEINFODIALOG = "GameInfoDialog";
    public const string LAYER_STOREDIALOG = "StoreDialog";
    public const string LAYER_DROPTIPDIALOG = "DropTipDialog";
    public const string LAYER_BUBBLEBUYDIALOG = "BubbleBuyDialog";
    public const string LAYER_SETTINGDIALOG = "SettingDialog";
    public const string LAYER_GAMESETTINGDIALOG = "GameSettingDialog";
    public const string LAYER_DAILYREWARDDIALOG = "DailyRewardDialog";
    public const string LAYER_LEVELREWARDDIALOG = "LevelRewardDialog";
}
