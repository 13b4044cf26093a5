/*
 * UsedCombo and UsedPowerup set static flags during a match. Whichever event is submitted next
 * carries them, and they are cleared as soon as the request is built, before the backend answers,
 * so a failed call loses them. The silver the backend returns is added to the loaded wallet and
 * shown.
 */
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

/// <summary>
/// Sends quest events (match results, bought packs) with the match's combo and power-up use to
/// the backend, and shows the silver reward it answers.
/// </summary>
public class QuestRewardDisplay : MonoBehaviour
{
    public UILabel rewardLabel;
    public GameObject msgWindowPrefab;

    private static bool usedCombo;
    private static bool usedPowerup;

    public static void UsedCombo()
    {
        usedCombo = true;
    }

    public static void UsedPowerup()
    {
        usedPowerup = true;
    }

    public void SubmitWin()
    {
        Submit("win", 1);
    }

    public void SubmitLoss()
    {
        Submit("loss", 1);
    }

    public void SubmitDraw()
    {
        Submit("draw", 1);
    }

    public void SubmitBoughtBoosterPackEvent(int count)
    {
        Submit("boughtBoosterPack", count);
    }

    private void Submit(string questEvent, int count)
    {
        var request = new ExecuteCloudScriptRequest
        {
            FunctionName = "submitQuestEvent",
            FunctionParameter = new { questEvent = questEvent, count = count, usedCombo = usedCombo, usedPowerup = usedPowerup }
        };
        usedCombo = false;
        usedPowerup = false;

        PlayFabClientAPI.ExecuteCloudScript(request, (result) =>
        {
            // The double cast needs silver to be boxed as a ulong; any other boxed type throws
            // InvalidCastException.
            int silver = (int)(ulong)((JsonObject)result.FunctionResult)["silver"];
            if (GameManager.USERWALLET != null) { GameManager.USERWALLET["SL"] += silver; }
            rewardLabel.text = "+" + silver + " Silver Coins";
        }, (err) =>
        {
            Helper.ShowPlayFabError(err, gameObject, msgWindowPrefab);
        });
    }
}
