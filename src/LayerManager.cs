using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The one stack of layers on the main canvas. A pushed full layer replaces the stack, a Dialog stacks on top.
/// </summary>
public class LayerManager : MonoBehaviour
{
    public const string LAYER_DIR = "Layers/Prefab/";
    //关闭的对话框在这段时间后才销毁，它开始的事情（如重玩）可以做完
    public const float DISMISS_TIME = 0.3f;

    public static LayerManager sInstance;

    public Transform m_Canvas;

    List<LayerMain> mLayers = new List<LayerMain>();

    void Awake()
    {
        sInstance = this;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && mLayers.Count > 0)
        {
            mLayers[mLayers.Count - 1].OnBackPressed();
        }
    }

    public LayerMain PushLayer(string name, Message msg = null)
    {
        GameObject prefab = Resources.Load<GameObject>(LAYER_DIR + name);
        if (prefab == null)
        {
            prefab = Resources.Load<GameObject>(ResourceDef.DIALOGS + name);
        }
        return AddLayer(prefab, msg);
    }

    public LayerMain AddLayer(GameObject prefab, Message msg = null)
    {
        LayerMain layer = Instantiate(prefab, m_Canvas).GetComponent<LayerMain>();
        layer.m_GameMain = GameMain.Instance;
        if (!(layer is Dialog))
        {
            foreach (LayerMain old in mLayers)
            {
                old.OnHide();
                Destroy(old.gameObject);
            }
            mLayers.Clear();
        }
        layer.GetComponent<Canvas>().sortingOrder = mLayers.Count * 100;
        mLayers.Add(layer);
        SceneUtil.AttachNguiButtonsInViewTree(layer.transform, layer.OnClick);
        if (msg != null)
        {
            layer.HandleMessage(msg);
        }
        layer.OnShow();
        return layer;
    }

    public void PopLayer(LayerMain layer)
    {
        int index = mLayers.IndexOf(layer);
        if (index < 0)
        {
            return;
        }
        mLayers.RemoveAt(index);
        layer.OnHide();
        Destroy(layer.gameObject, DISMISS_TIME);
        if (index == mLayers.Count && mLayers.Count > 0)
        {
            mLayers[mLayers.Count - 1].OnTranslucentShow();
        }
    }
}
