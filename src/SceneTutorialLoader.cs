using PlayFab.Json;
using UnityEngine;

/// <summary>
/// A scene's tutorial: its steps and its quest data (read by the card rendering) come from the
/// config's tutorial data under tutorialCategory; each continue shows the next step, and passing
/// the last one ends the tutorial.
/// </summary>
public class SceneTutorialLoader : MonoBehaviour
{
    public string tutorialCategory;
    public int index;
    public GameObject focusObject1;
    public GameObject activeObject;
    public UILabel messageLabel;

    protected JsonArray steps;
    private GameMode previousMode;

    void Awake()
    {
        Initialise();
    }

    public virtual void Initialise()
    {
        JsonObject tutorial = (JsonObject)GameManager.TUTORIAL_DATA[tutorialCategory];
        steps = (JsonArray)tutorial["steps"];
        GameManager.TUT_QUEST_DATA = (JsonObject)tutorial["quest"];
        previousMode = GameManager.PLAY_MODE;
        GameManager.PLAY_MODE = GameMode.TUTORIAL;
        EventManager.Instance.OnContinue += OnContinue;
        index = 0;
        DisplayStep();
    }

    public virtual void OnContinue()
    {
        index++;
        if (index < steps.Count)
        {
            DisplayStep();
        }
        else
        {
            EndTutorial();
        }
    }

    public virtual void DisplayStep()
    {
        if (activeObject != null)
        {
            activeObject.SetActive(false);
            activeObject = null;
        }
        messageLabel.text = (string)((JsonObject)steps[index])["message"];
    }

    public virtual void LoadScene()
    {
    }

    protected void EndTutorial()
    {
        EventManager.Instance.OnContinue -= OnContinue;
        GameManager.PLAY_MODE = previousMode;
    }

    void OnDestroy()
    {
        EventManager.Instance.OnContinue -= OnContinue;
    }
}
