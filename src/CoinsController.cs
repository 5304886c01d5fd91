/*
 * Keeps a coin-count label in step with PrefsHelper by registering a listener in Start and
 * removing it in OnDestroy. The prefab is created through AddCoinsComponent and moved between
 * layers with SetParent, which also sets its draw order and its store button.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinsController : MonoBehaviour
{
    public const int INITIAL_COINS_VALUE = 0;
    public Text m_CoinsNumText;
    public Canvas canvas;
    public Button btn;

    // Use this for initialization
    void Start()
    {
        // Paired with RemoveCoinsNumListener in OnDestroy.
        PrefsHelper.Instance.AddCoinssNumListener(OnCoinsNumChange);

        m_CoinsNumText.text = string.Empty + PrefsHelper.Instance.GetCoins();
    }

    public void OnCoinsNumChange(string key)
    {
        // Changes to any key other than COINS_NUM are ignored.
        if (key == PrefsKeyDef.COINS_NUM)
        {
            m_CoinsNumText.text = string.Empty + PrefsHelper.Instance.GetCoins();
        }
    }

    void OnDestroy()
    {
        PrefsHelper.Instance.RemoveCoinsNumListener(OnCoinsNumChange);
    }

    public void GoToStore()
    {
        LayerManager.sInstance.PushLayer(LayerDef.LAYER_STOREDIALOG);
    }

    public void SetParent(Transform parent)
    {
        transform.SetParent(parent);
        // The parent must carry a Canvas, and the label draws 10 sorting orders above it; for
        // example, parent order 5 gives 15.
        canvas.sortingOrder = parent.GetComponent<Canvas>().sortingOrder + 10;
        if(parent.GetComponent<StoreDialog>() != null)
        {
            // Inside the store the button is disabled, so it cannot push another store layer.
            btn.interactable = false;
        }else{
            btn.interactable = true;
        }
    }

    public static CoinsController AddCoinsComponent(Transform transform)
    {
        // The prefab at this Resources path must carry a CoinsController, or the returned value is
        // null.
        GameObject go = Instantiate(Resources.Load("Layers/Prefab/Coins/Coins"), transform) as GameObject;
        return go.GetComponent<CoinsController>();
    }
}
