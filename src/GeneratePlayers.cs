using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GeneratePlayers : MonoBehaviour {
	public GameObject playerPrefab;
	/// <summary>
	/// Static, so the count survives scene loads and is shared by every instance.
	/// </summary>
	public static int instanceCount = 0;
    
	public void SaveObject() {
		/* 
		 * Keeps the parent object alive across scene loads, only once.
		 */
		if (instanceCount < 1) {
			++instanceCount;
			DontDestroyOnLoad (this.gameObject.transform.parent);
		}
	}
    
	public void CreatePlayers(List<Challenge> challenges) {
		/*
		 * Populates the grid with children containing UILabels for each challenge.
		 * The conditional ensures that the player isn't already created, 
		 * which would otherwise cause duplicates in the grid.
		 */
		GameObject go;
		for (int i = 0; i < challenges.Count; i++) {
			// The created flag is the only guard; calling again with the same list adds nothing
			// for challenges already shown.
			if(!challenges[i].created) {
				// Child 1's first child is the grid; passing true keeps the world position while
				// reparenting.
				go = (GameObject)Instantiate(playerPrefab, transform.GetChild(1).GetChild(0), true); // reference to the grid
				challenges[i].playerRef = go;
				challenges[i].created = true; // sets the challenge to created
				// Scale is reset because reparenting under the grid can leave an inherited scale.
				go.transform.localScale = Vector3.one;
                
                UILabel label = go.transform
                    .GetChild(0) // game object that holds the label for the prefab
                    .GetComponent<UILabel>();

                UILabel txtTimer = go.transform
                    .GetChild(3) // game object that holds the timer label for the prefab
                    .GetComponent<UILabel>();

                challenges[i].challengeTimer = txtTimer;
                
                label.text = challenges[i].playerName; // sets the label
                challenges[i].challengeTimer.text = challenges[i].timer.ToString();
            }
        }       
        // The grid is enabled only after all children are added, so it lays them out in one pass.
        transform.GetChild(1).GetChild(0).GetComponent<UIGrid>().enabled = true; // gets the grid component and enables it after adding all the children
    }
    
	public void DestroyChildrenInTransform(Transform parent) {
		 /*
	     * This function destroys all children of the given transform,
	     * iterating from the last child to the first.
	     */
		for(int i = parent.childCount; i > 0; i--) {
			Destroy(parent.GetChild(i-1).gameObject);
		}
	}
}
