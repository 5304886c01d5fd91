/*
 * Awake stores the instance and the audio sources and applies the saved mute settings; Start plays
 * the music and pushes the map. Layer calls pass straight to LayerManager.sInstance.
 */
using UnityEngine;

/// <summary>
/// The game's scene root: camera, main canvas with the layers, music and sounds. The first layer is the map.
/// </summary>
public class GameMain : MonoBehaviour
{
    public const string SOUND_DIR = "Sounds/";

    public static GameMain Instance;
    public static AudioSource m_BgmAudioSource;
    public static AudioSource[] m_SoundAudioSource;

    [HideInInspector]
    public CoinsController coinObj;

    void Awake()
    {
        Instance = this;
        m_BgmAudioSource = transform.Find("BGM").GetComponent<AudioSource>();
        m_SoundAudioSource = transform.Find("Sound").GetComponents<AudioSource>();
        m_BgmAudioSource.mute = Prefs.Instance.GetBool(PrefsKeyDef.BGM_MUTE, false);
        // ChangeSound works on the static m_SoundAudioSource, so it must run after that field is
        // filled.
        ChangeSound(Prefs.Instance.GetBool(PrefsKeyDef.SOUND_MUTE, false));
    }

    void Start()
    {
        SceneUtil.HandleSceneEntered();
        m_BgmAudioSource.Play();
        PushLayer(LayerDef.LAYER_MAP);
    }

    public LayerMain PushLayer(string name, Message msg = null)
    {
        return LayerManager.sInstance.PushLayer(name, msg);
    }

    public LayerMain AddLayer(GameObject prefab)
    {
        return LayerManager.sInstance.AddLayer(prefab);
    }

    public void PlaySound(string name)
    {
        // Only the first sound source plays, and the clip is loaded from Resources on every call.
        m_SoundAudioSource[0].PlayOneShot(Resources.Load<AudioClip>(SOUND_DIR + name));
    }

    public static void ChangeSound(bool mute)
    {
        foreach (AudioSource source in m_SoundAudioSource)
        {
            source.mute = mute;
        }
    }
}
