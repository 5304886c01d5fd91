/*
 * Coin store dialog: when shown it reparents the shared coin display, and any button other than
 * Exit is treated as a product to buy.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreDialog : Dialog
{
    int coinNum;
    public override void OnShow()
    {
        base.OnShow();
        // SetParent finds the StoreDialog parent and disables the coin display's store button.
        m_GameMain.coinObj.SetParent(transform);
    }

    public override void OnClick(GameObject go)
    {
        base.OnClick(go);

        switch (go.name)
        {
            case "Exit":
                Dismiss();
                break;
            default:
                // The coin amount is worked out before the purchase and kept in coinNum for the
                // success callback.
                coinNum = MathHelper.GetBuyCoin(go.name);
                GameIAPManager.Instance.BuyCoin(go.name, OnBuyCoinSuccess, OnBuyCoinFail);
                break;
        }
    }

    void OnBuyCoinFail()
    {
 
    }

    void OnBuyCoinSuccess()
    {
        PrefsHelper.Instance.AddCoins(coinNum);
    }

}
