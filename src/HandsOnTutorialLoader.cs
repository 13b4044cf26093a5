using System.Collections;
using PlayFab.Json;
using UnityEngine;

/// <summary>
/// The hands-on tutorial after sign-up: a match against the AI where each step allows one move (a
/// card onto a lane, a redraw, a detail view) and the matching Validate message moves on. The AI
/// plays the scripted cards, and the last step leaves for the menu.
/// </summary>
public class HandsOnTutorialLoader : SceneTutorialLoader
{
    public override void Initialise()
    {
        tutorialCategory = "handsOn";
        base.Initialise();
        JsonObject tutorial = (JsonObject)GameManager.TUTORIAL_DATA[tutorialCategory];
        GameManager.PLAYERDECKDEFINITION = JsonWrapper.DeserializeObject<DeckDefinition>(tutorial["deck"].ToString());
        GameManager.OPPONENT = JsonWrapper.DeserializeObject<PlayerDef>(tutorial["opponent"].ToString());
    }

    private JsonObject Step { get { return (JsonObject)steps[index]; } }

    public override void DisplayStep()
    {
        base.DisplayStep();
        StartCoroutine(AllowMove(Step));
    }

    /// <summary>
    /// Waits a frame, so the players exist on the first step, then opens the step's move.
    /// </summary>
    private IEnumerator AllowMove(JsonObject step)
    {
        yield return null;
        Player player = GetComponentsInChildren<Player>()[0];
        player.ToggleRedrawButton((string)step["move"] == "redraw");
        if ((string)step["move"] == "play")
        {
            player.PlayCardOnChannel((string)step["card"], (string)step["lane"]);
        }
        if (step.ContainsKey("aiCard"))
        {
            GetComponentInChildren<PlayerAI>().PlayCardOnChannel((string)step["aiCard"], (string)step["lane"]);
        }
    }

    private void Validate(string move)
    {
        if ((string)Step["move"] == move)
        {
            OnContinue();
        }
    }

    void ValidatePlayerMove(string cardName)
    {
        if (Step.ContainsKey("card") && (string)Step["card"] == cardName)
        {
            GetComponentsInChildren<Player>()[0].ClearCardAndChannel(cardName, (string)Step["lane"]);
            Validate("play");
        }
    }

    void ValidateRedrawClick()
    {
        Validate("redraw");
    }

    void ValidateDoubleClick(string cardName)
    {
        Validate("detail");
    }

    void ValidateDetailViewClose(string cardName)
    {
        Validate("close");
    }

    public override void OnContinue()
    {
        if (index == steps.Count - 1)
        {
            Helper.SetPreference(GameManager.PREFKEY_TUT_COMPLETED, 1);
            LoadScene();
        }
        base.OnContinue();
    }

    public override void LoadScene()
    {
        PlayEvents.ResetEvents();
        Application.LoadLevel("MainMenu");
    }
}
