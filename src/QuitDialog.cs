/*
 * Self-contained dialog created through the static Show, which loads its prefab from the dialogs
 * folder and adds it to GameMain's layers.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuitDialog : Dialog
{
    public static string PATH = "QuitDialog";
    public static Dialog Show()
    {
        GameMain gameMain = GameObject.FindObjectOfType<GameMain>();
        var prefab = ResourceManager.LoadPrefab(ResourceDef.DIALOGS + PATH);
        // This needs a GameMain in the scene and a prefab carrying a Dialog; otherwise the next
        // line fails on null.
        var dialog = gameMain.AddLayer(prefab) as Dialog;
        dialog.m_GameMain = gameMain;
        return dialog;
    }

    public override void OnClick(GameObject go)
    {
        base.OnClick(go);
        //这个对话框是完全自己处理自己的，所以我们在这里控制他的消失
        switch (go.name)
        {
            case "btn_quit":
                Dismiss();
                break;
            case "btn_show":
                // Opens another QuitDialog on top while this one stays open.
                QuitDialog.Show();
                break;
            default:
                break;
        }
    }
}
