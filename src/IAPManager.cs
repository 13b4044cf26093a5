/*
 * Sells gold for real money. On Awake the component becomes the static Instance, survives scene
 * loads and loads the store's localized prices. BuyGold uses the amount last given to
 * SetItemValue: it buys through the app store, asks the backend to add that gold, and only then
 * updates the cached wallet and calls onSuccess. A failure in either step is passed to onFailure
 * as a string.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// Buys gold through the app store: shows the store's localized prices, and after a paid purchase
/// grants the gold through the backend before telling the buyer.
/// </summary>
public class IAPManager : MonoBehaviour
{
    public static IAPManager Instance;

    private Dictionary<string, string> prices;
    private int itemValue;

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
        InitializePurchasing();
    }

    public void InitializePurchasing()
    {
        prices = Billing.AppStore.Products();
    }

    public string GetLocalizedCurrency(string productId)
    {
        string price;
        // An unknown product id gives null.
        prices.TryGetValue(productId, out price);
        return price;
    }

    public void SetItemValue(int gold)
    {
        itemValue = gold;
    }

    public void BuyGold(string productId, Action onSuccess, Action<string> onFailure)
    {
        // The amount is captured now, so a later SetItemValue does not change this purchase.
        int gold = itemValue;
        Billing.AppStore.Purchase(productId, (receipt) =>
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "addCurrency",
                FunctionParameter = new { quantity = gold, currency = "GL" }
            };
            PlayFabClientAPI.ExecuteCloudScript(request, (result) =>
            {
                // The cached wallet is changed only when it has been loaded.
                if (GameManager.USERWALLET != null) { GameManager.USERWALLET["GL"] += gold; }
                onSuccess();
            }, (err) => onFailure(err.GenerateErrorReport()));
        }, onFailure);
    }
}
