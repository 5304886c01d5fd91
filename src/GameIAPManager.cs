using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The coin packs of the store, bought through CommonCode.IAPManager. A pack's product id is the app's id + ".coins" + the pack.
/// </summary>
public class GameIAPManager
{
    const string PRODUCT_PREFIX = ".coins";

    static GameIAPManager sInstance;
    public static GameIAPManager Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new GameIAPManager();
            }
            return sInstance;
        }
    }

    public void Init(int[] ids)
    {
        var products = new Dictionary<string, ProductType>();
        foreach (int id in ids)
        {
            products.Add(GetProductId(id.ToString()), ProductType.Consumable);
        }
        CommonCode.IAPManager.Instance.init(products, null);
    }

    public void BuyCoin(string name, Action onSuccess, Action onFail)
    {
        CommonCode.IAPManager.Instance.iap(GetProductId(name), onSuccess, onFail);
    }

    static string GetProductId(string pack)
    {
        return Application.identifier + PRODUCT_PREFIX + pack;
    }
}
