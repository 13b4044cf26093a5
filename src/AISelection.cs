/*
 * Builds the opponent picker. On enable it fills a grid with one display per opponent from
 * GameManager, locks any whose level is more than one above the last beaten level, and wires each
 * display to a click handler. A click on an unlocked entry moves the highlight, stores the
 * opponent in GameManager.OPPONENT and raises LoadNextLevel, while a locked entry shows a message.
 * SetAIOpponent makes the same choice without the grid.
 */
using UnityEngine;
using System.Collections.Generic;

public class AISelection : MonoBehaviour {
    public GameObject msgWindowPrefab;
    public GameObject playerDisplayPrefab;
    public UITable playerGrid;
    GameObject mainRoot;
    List<PlayerDef> players = new List<PlayerDef> ();
	public bool LoadNextLevel;

   PlayerDisplay prevSelectedPlayer;
   void OnEnable () {
      mainRoot = GameObject.Find ("Main");
      NGUITools.DestroyChildren (playerGrid.transform);
      players = GameManager.GetOpponents ();
      GameManager.LAST_OPPONENT_LEVEL = Helper.GetLastOpponentLevel ();
      Helper.Log("last level: "+GameManager.LAST_OPPONENT_LEVEL+" of "+players.Count);
      foreach (PlayerDef pDef in players) {
         GameObject player = NGUITools.AddChild (playerGrid.gameObject, playerDisplayPrefab);
         player.name = pDef.ID + "-" + pDef.Name;
         PlayerDisplay disp = player.GetComponent<PlayerDisplay> ();
         disp.playerDef = pDef;
         UIEventListener.Get (player).onClick += OnPlayerSelection;
         // Example: with last level 2, opponents of level 1 to 3 are open and level 4 is locked.
         // ALL_OPPONENTS_DEFEATED is overwritten on each pass, so after the loop it reflects only
         // the last opponent in the list.
         if (GameManager.LAST_OPPONENT_LEVEL + 1 < pDef.Level) {
            disp.lockImage.SetActive (true);
            disp.locked = true;
            GameManager.ALL_OPPONENTS_DEFEATED = false;
         } else {
            disp.lockImage.SetActive (false);
            GameManager.ALL_OPPONENTS_DEFEATED = true;
         }
      }
      playerGrid.Reposition ();
   }

  public void SetAIOpponent(){
     players = GameManager.GetOpponents ();
     GameManager.LAST_OPPONENT_LEVEL = Helper.GetLastOpponentLevel ();
     Helper.Log("last level: "+GameManager.LAST_OPPONENT_LEVEL+" of "+players.Count);
		GameManager.ALL_OPPONENTS_DEFEATED = true;
		foreach (PlayerDef pDef in players) {
			// With last level 2, the level 3 opponent is chosen; if several share that level, the
			// last one in the list wins.
			if (GameManager.LAST_OPPONENT_LEVEL + 1 == pDef.Level) {
				GameManager.OPPONENT = pDef;
			}
			if (GameManager.LAST_OPPONENT_LEVEL < pDef.Level) {
				GameManager.ALL_OPPONENTS_DEFEATED = false;
			}
		}
		// The flag stays true only when no opponent is above the last level. Random.Range excludes
		// its upper bound, so the index runs from 0 to Count-1.
		if (GameManager.ALL_OPPONENTS_DEFEATED) {
			int opponentIndex = Random.Range (0, players.Count);
			GameManager.OPPONENT = players[opponentIndex];
		}
		LoadNextLevel = true;
  }

   public void OnPlayerSelection (GameObject buttonObject) {
      PlayerDisplay pd = buttonObject.GetComponent<PlayerDisplay> ();
      Helper.Log (buttonObject.name+" clicked with lock: "+pd.locked);
      if (!pd.locked) {
         // Only one entry is highlighted at a time.
         if (prevSelectedPlayer != null) {
            prevSelectedPlayer.highlightSprite.gameObject.SetActive (false);
         }
         pd.highlightSprite.gameObject.SetActive (true);
         prevSelectedPlayer = pd;
         GameManager.OPPONENT = pd.playerDef;
         LoadNextLevel = true;
      } else {
         Helper.ShowMessage (mainRoot, msgWindowPrefab, "Defeat the previous opponent to unlock this more powerful opponent!");
      }
   }
}
