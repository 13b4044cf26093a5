/*
 * Builds the end-of-match screen on Start from GameManager state. It resets the random-play flag,
 * reactivates the multiplayer object, fills both names, shows one of the victory, loss or draw
 * panels with a message, and reports the outcome to the QuestRewardDisplay on the object named
 * Main. getPlayer looks up an opponent one level past a given point in the opponent list.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameOver : MonoBehaviour {

	public UILabel finalMsg;
	public GameObject winningDisplay;
	public GameObject losingDisplay;
	public GameObject drawDisplay;
	public UILabel playerName;
	public UILabel opponentName;

	void Start () 
	{
		GameManager.IS_PLAYING_RANDOM = false;

		PVPMultiplayer.Instance.gameObject.SetActive(true);
		playerName.text = GameManager.SCREENNAME;

		// In friends PvP the opponent name comes from the multiplayer session when it has one.
		// Otherwise, and in the result messages below, GameManager.OPPONENT.Name is used.
		if (GameManager.PLAY_MODE == GameMode.PVP_FRIENDS && !string.IsNullOrEmpty(PVPMultiplayer.Instance.opponentName))
		{
			Helper.Log("Opponent Name....."+PVPMultiplayer.Instance.opponentName);
			opponentName.text = PVPMultiplayer.Instance.opponentName;
		}
		else
			opponentName.text = GameManager.OPPONENT.Name;

		Helper.Log(GameManager.PLAY_MODE + " " + GameManager.PLAY_RESULT + " " + GameManager.LAST_OPPONENT_LEVEL);
		QuestRewardDisplay quest = GameObject.Find("Main").GetComponent<QuestRewardDisplay>();

		if (GameManager.PLAY_RESULT == PlayResult.VICTORY)
		{
			winningDisplay.SetActive(true);
			losingDisplay.SetActive(false);
			drawDisplay.SetActive(false);

			finalMsg.text = "You defeated " + GameManager.OPPONENT.Name + "!\n\nCongrats on your hard-earned victory! ";

			// update quest - increment win count
			quest.SubmitWin();
		} 
		else if (GameManager.PLAY_RESULT == PlayResult.LOSS)
		{
			winningDisplay.SetActive(false);
			losingDisplay.SetActive(true);
			drawDisplay.SetActive(false);
			finalMsg.text = GameManager.OPPONENT.Name + " defeated you.\n\nGood effort... ";

			// update quest - increment loss count
			quest.SubmitLoss();
		}
		else if (GameManager.PLAY_RESULT == PlayResult.DRAW)
		{
			winningDisplay.SetActive(false);
			losingDisplay.SetActive(false);
			drawDisplay.SetActive(true);

			finalMsg.text = "Looks like you and " + GameManager.OPPONENT.Name + " were an even match—it was a draw!\n\n";

			// update quest - increment draw count
			quest.SubmitDraw();
		}

		// The coin line is appended only when a wallet is loaded, and it reads the wallet's "SL"
		// entry.
		if (GameManager.USERWALLET != null)
			finalMsg.text += "\nPlay again, or go shopping! You have " + GameManager.USERWALLET["SL"] + " Silver Coins, which you can use in the Store.";
	}

	/// <summary>
	/// With next false, returns the opponent whose level is one above LAST_OPPONENT_LEVEL. With
	/// next true, and only when the current opponent is exactly one above that level, returns the
	/// opponent one above the current one. For example, with last level 3 and current opponent 4,
	/// false gives level 4 and true gives level 5. Returns null if nothing matches.
	/// </summary>
	PlayerDef getPlayer(bool next)
	{
		List<PlayerDef> opponents = GameManager.GetOpponents();
		foreach (PlayerDef opponent in opponents)
		{
			if (next)
			{
				if (GameManager.LAST_OPPONENT_LEVEL +1 == GameManager.OPPONENT.Level && GameManager.OPPONENT.Level + 1 == opponent.Level)
				{
					Helper.Log("current loss to: " + opponent.Level);
					return opponent;
				}
			}
			else
			{
				if (GameManager.LAST_OPPONENT_LEVEL + 1 == opponent.Level)
				{
					Helper.Log("last unlocked: " + opponent.Level);
					return opponent;
				}
			}
		}

		return null;
	}
}
