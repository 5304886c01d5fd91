/*
 * Path prefixes ending in a slash, ready for a file name to be appended, plus the key "excel".
 */
using UnityEngine;

public class ResourceDef {
    public const string SHEET_DIR = "Excel2Json/";
    public const string ANIM_DIR = "Layers/Animation/";

    public const string EXCEL_KEY = "excel";

    public const string GENERAL_DIALOG = "UIRes/GeneralDialog/";

    public const string DIALOGS = "Layers/Prefab/Dialogs/";
}
