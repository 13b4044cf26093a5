/*
 * Crafting tutorial that sets its category, logs each step to analytics, highlights an object at
 * step 6 and, at step 8, prepares in-app purchasing and then opens the Store scene.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.Analytics.Experimental;

public class CraftingTutorialLoader : SceneTutorialLoader {

	public override void Initialise()
	{ 
		// Set before base.Initialise so the base class loads this tutorial's steps.
		tutorialCategory = "crafting";
		base.Initialise();
	}

	public override void OnContinue()
	{
		AnalyticsEvent.TutorialStep(index, "crafting");
		if(index == 8) {
			LoadScene();
		}
		base.OnContinue();
	}

	public override void DisplayStep() {
		base.DisplayStep();
		if (index == 6) {
			focusObject1.SetActive(true);
			activeObject = focusObject1;
		}
	}


	public override void LoadScene()
	{
		// Purchasing is initialised before the Store scene loads, since that scene sells items.
		IAPManager.Instance.InitializePurchasing();
		SceneManager.LoadScene("Store");
	}

}
