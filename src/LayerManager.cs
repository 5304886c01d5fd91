/*
 * PushLayer shows a kept full layer again, or loads a prefab from the layer folder, falling back
 * to the dialogs folder, and AddLayer instantiates it with its buttons wired to OnClick. ShowLayer
 * sets the sorting order by stack depth and hands over the message before OnShow. PopLayer takes a
 * layer off, and only when it was the top tells the new top OnTranslucentShow. Escape goes to the
 * top layer's OnBackPressed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The one stack of layers on the main canvas. A pushed full layer replaces the stack, a Dialog stacks on top.
/// A full layer is made once and shown again when it is pushed again.
/// </summary>
public class LayerManager : MonoBehaviour
{
    public const string LAYER_DIR = "Layers/Prefab/";
    //关闭的对话框在这段时间后才销毁，它开始的事情（如重玩）可以做完
    public const float DISMISS_TIME = 0.3f;

    public static LayerManager sInstance;

    public Transform m_Canvas;

    List<LayerMain> mLayers = new List<LayerMain>();
    Dictionary<string, LayerMain> mFullLayers = new Dictionary<string, LayerMain>();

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
        LayerMain layer;
        // A kept layer that Unity has destroyed compares equal to null, so its prefab is loaded
        // again.
        if (mFullLayers.TryGetValue(name, out layer) && layer != null)
        {
            return ShowLayer(layer, msg);
        }
        GameObject prefab = Resources.Load<GameObject>(LAYER_DIR + name);
        if (prefab == null)
        {
            prefab = Resources.Load<GameObject>(ResourceDef.DIALOGS + name);
        }
        layer = AddLayer(prefab, msg);
        // Dialogs are never kept: every push makes a new instance.
        if (!(layer is Dialog))
        {
            mFullLayers[name] = layer;
        }
        return layer;
    }

    public LayerMain AddLayer(GameObject prefab, Message msg = null)
    {
        LayerMain layer = Instantiate(prefab, m_Canvas).GetComponent<LayerMain>();
        layer.m_GameMain = GameMain.Instance;
        SceneUtil.AttachNguiButtonsInViewTree(layer.transform, layer.OnClick);
        return ShowLayer(layer, msg);
    }

    //全屏层替换整个栈：对话框销毁，全屏层隐藏以便再次显示
    LayerMain ShowLayer(LayerMain layer, Message msg)
    {
        if (!(layer is Dialog))
        {
            foreach (LayerMain old in mLayers)
            {
                old.OnHide();
                if (old is Dialog)
                {
                    Destroy(old.gameObject);
                }
                else
                {
                    old.gameObject.SetActive(false);
                }
            }
            mLayers.Clear();
            layer.gameObject.SetActive(true);
        }
        // Example: the full layer gets 0, a dialog over it 100, a second dialog 200; each layer
        // prefab needs a Canvas.
        layer.GetComponent<Canvas>().sortingOrder = mLayers.Count * 100;
        mLayers.Add(layer);
        if (msg != null)
        {
            // The message comes before OnShow, so OnShow can use what HandleMessage stored.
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
        //关闭即不再显示，也不再挡住触摸
        layer.GetComponent<Canvas>().enabled = false;
        Destroy(layer.gameObject, DISMISS_TIME);
        // index equal to the new count means the removed layer was the top one.
        if (index == mLayers.Count && mLayers.Count > 0)
        {
            mLayers[mLayers.Count - 1].OnTranslucentShow();
        }
    }
}
