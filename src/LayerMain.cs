using UnityEngine;

/// <summary>
/// A layer of the UI: a full layer (map, game) or a dialog above one. LayerManager shows and hides it.
/// </summary>
public class LayerMain : MonoBehaviour
{
    public GameMain m_GameMain;

    //弹出层完成显示后调用
    public virtual void OnShow()
    {
    }

    public virtual void OnHide()
    {
    }

    //上面的对话框关闭后，本层再次显示时调用
    public virtual void OnTranslucentShow()
    {
    }

    //层里的按钮被点击
    public virtual void OnClick(GameObject go)
    {
    }

    //返回键：回到地图
    public virtual void OnBackPressed()
    {
        PushLayer(LayerDef.LAYER_MAP);
    }

    public virtual bool HandleMessage(Message msg)
    {
        return false;
    }

    public void PushLayer(string name)
    {
        m_GameMain.PushLayer(name);
    }
}
