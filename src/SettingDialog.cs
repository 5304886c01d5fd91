/*
 * Settings dialog that mutes or unmutes background music and sound effects, saves each choice to
 * Prefs, and refreshes highlight images to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingDialog : Dialog
{
    public Image bgmHighLight;//背景音乐开启关闭的按钮高亮
    public Image soundHighLight;//音效开启关闭的按钮高亮

    public override void OnShow()
    {
        base.OnShow();
        // Refresh on every show so the highlights match the current audio state.
        UpdateButton();
    }

    /// <summary>
    /// bgm声音和音效是否开启，通过UI的高亮来进行状态提示
    /// </summary>
    void UpdateButton()
    {
        bgmHighLight.gameObject.SetActive(!GameMain.m_BgmAudioSource.mute);
        // A highlight is shown while its source is unmuted; sound state is read only from the
        // first sound source.
        soundHighLight.gameObject.SetActive(!GameMain.m_SoundAudioSource[0].mute);
    }

    public override void OnClick(GameObject go)
    {
        base.OnClick(go);
        bool isOn;
        switch (go.name)
        {
            case "BGM"://开启或关闭背景音乐
                // Despite its name, isOn holds the new mute value: an unmuted source (mute false)
                // gives true, so it becomes muted and true is saved.
                isOn = !GameMain.m_BgmAudioSource.mute;
                GameMain.m_BgmAudioSource.mute = isOn;
                Prefs.Instance.SetBool(PrefsKeyDef.BGM_MUTE, isOn);
                UpdateButton();
                break;
            case "SOUND"://开启或关闭音效
                isOn = !GameMain.m_SoundAudioSource[0].mute;
                GameMain.ChangeSound(isOn);
                Prefs.Instance.SetBool(PrefsKeyDef.SOUND_MUTE, isOn);
                UpdateButton();
                break;
            case "Exit":
                Dismiss();
                break;
        }
    }
}
