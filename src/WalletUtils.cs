/*
 * Keeps the cached currency balances in GameManager.USERWALLET in step with PlayFab and shows them
 * on labels. Start and each currency change fetch the inventory when no wallet is cached. The add
 * and deduct methods ask the addCurrency or deductCurrency cloud script to change the server
 * balance. On success they apply the same change to the cached dictionary, which uses the key "SL"
 * for silver and "GL" for gold. Update copies the cached balances to the labels every frame, and
 * AddStatistics sends one player statistic and only logs the result.
 */
using System.Collections;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.Analytics.Experimental;

public class WalletUtils : MonoBehaviour
{
    public GameObject msgWindowPrefab;
    public GameObject loaderPrefab;
    protected GameObject mainRoot;
    public UILabel GoldCount;
    public UILabel SilverCount;

    void Start()
    {
        mainRoot = GameObject.Find("Main");
        if (GameManager.USERWALLET == null) { StartCoroutine(GetUserWallet()); }
    }

    public void AddSilver(int silver)
    {
        // The wallet fetch is started but not awaited; the cloud call goes out right away, and the
        // local update is skipped if the wallet is still null when the reply arrives.
        if (GameManager.USERWALLET == null) { StartCoroutine(GetUserWallet()); }
        var request = new ExecuteCloudScriptRequest()
        {
            FunctionName = "addCurrency",
            FunctionParameter = new
            {
                quantity = silver,
                currency = "SL"
            }
        };

        PlayFabClientAPI.ExecuteCloudScript(request, (response) =>
        {
            if (GameManager.USERWALLET != null)
            {
                // The cached balance is changed locally instead of being read again; e.g. 120 SL
                // plus a reward of 30 shows 150 without another inventory request.
                GameManager.USERWALLET["SL"] += silver;

				AnalyticsEvent.ItemAcquired(AcquisitionType.Soft, "reward", silver, "SL", GameManager.USERWALLET["SL"]);
            }
        },
        (err) =>
        {
            Helper.ShowPlayFabError(err, mainRoot, msgWindowPrefab);
        });
    }

    public void DeductSilver(int silver)
    {
        if (GameManager.USERWALLET == null) { StartCoroutine(GetUserWallet()); }
        var request = new ExecuteCloudScriptRequest()
        {
            FunctionName = "deductCurrency",
            FunctionParameter = new
            {
                quantity = silver,
                currency = "SL"
            }
        };

        PlayFabClientAPI.ExecuteCloudScript(request, (response) =>
        {
            if (GameManager.USERWALLET != null)
            {
                // Same local change in the other direction; e.g. 150 SL minus 30 leaves 120 in the
                // cache.
                GameManager.USERWALLET["SL"] -= silver;

				AnalyticsEvent.ItemSpent(AcquisitionType.Soft, "reward", silver, "SL", GameManager.USERWALLET["SL"]);
            }
        },
        (err) =>
        {
            Helper.ShowPlayFabError(err, mainRoot, msgWindowPrefab);
        });
    }

    public void AddGold(int gold)
    {
        if (GameManager.USERWALLET == null) { StartCoroutine(GetUserWallet()); }
        var request = new ExecuteCloudScriptRequest()
        {
            FunctionName = "addCurrency",
            FunctionParameter = new
            {
                quantity = gold,
                currency = "GL"
            }
        };

        PlayFabClientAPI.ExecuteCloudScript(request, (response) =>
        {
            // Unlike silver, gold changes send no analytics event.
            if (GameManager.USERWALLET != null) { GameManager.USERWALLET["GL"] += gold; }
        },
        (err) =>
        {
            Helper.ShowPlayFabError(err, mainRoot, msgWindowPrefab);
        });
    }

    public IEnumerator GetUserWallet(bool showLoadingIndicator = false)
    {
        Helper.Log("loading wallet");
        GameObject loaderClone = null;
        if (showLoadingIndicator) { loaderClone = Helper.GetFullLoader(mainRoot, loaderPrefab); }

        // The failed flag lets the coroutine end when the request errors; otherwise it waits for
        // the success callback to fill the wallet.
        bool failed = false;
        PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(),
        (response) =>
        {
            GameManager.USERWALLET = response.VirtualCurrency;
        },
        (err) =>
        {
            failed = true;
            Helper.ShowPlayFabError(err, mainRoot, msgWindowPrefab);
        });

        // Polls once per frame; if another caller has already filled the wallet, the loop ends at
        // once.
        while (!failed && GameManager.USERWALLET == null) { yield return null; }
        // The full-screen loader is removed whether the fetch succeeded or failed.
        if (showLoadingIndicator) { NGUITools.Destroy(loaderClone); }
    }

    void Update()
    {
        if (GameManager.USERWALLET != null)
        {
            // Each label is optional, so a scene can show just one of the two currencies.
            if (GoldCount != null) { GoldCount.text = GameManager.USERWALLET["GL"].ToString(); }
            if (SilverCount != null) { SilverCount.text = GameManager.USERWALLET["SL"].ToString(); }
        }
    }

    public void AddStatistics(string name, int value)
    {
        var request = new UpdatePlayerStatisticsRequest();
        // The request carries a list with a single entry: the statistic name and its value.
        request.Statistics = new System.Collections.Generic.List<StatisticUpdate>();
        request.Statistics.Add(new StatisticUpdate { StatisticName = name, Value = value });
        PlayFabClientAPI.UpdatePlayerStatistics(request,
            result => { Debug.Log("User statistics updated"); },
            error => { Debug.LogError(error.GenerateErrorReport()); });
    }
}
