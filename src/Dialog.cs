/// <summary>
/// A layer shown above the others; Dismiss takes it away and shows the layer below again.
/// </summary>
public class Dialog : LayerMain
{
    bool mDismissed;

    public void Dismiss()
    {
        if (mDismissed)
        {
            return;
        }
        mDismissed = true;
        LayerManager.sInstance.PopLayer(this);
    }

    //已经关闭的对话框不再响应点击
    public bool CanClick()
    {
        return !mDismissed;
    }

    public override void OnBackPressed()
    {
        Dismiss();
    }
}
