using UnityEngine;

public class SceneTutorialLoader : MonoBehaviour
{
    public string tutorialCategory;
    public int index;
    public GameObject focusObject1;
    public GameObject activeObject;

    public virtual void Initialise() { }
    public virtual void OnContinue() { }
    public virtual void DisplayStep() { }
    public virtual void LoadScene() { }
}
