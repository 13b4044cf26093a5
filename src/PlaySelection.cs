/*
 * Waits until both the deck and player selectors report a choice, then after two seconds fades the
 * audio and loads a scene picked from GameManager.PLAY_MODE. Start forces REALTIME unless the mode
 * is PVP_FRIENDS, counts visits to this screen and may show an interstitial ad.
 */
using UnityEngine;
using System.Collections;


public class PlaySelection : MonoBehaviour {

	public DeckSelection deckSelector;
	public PlayerSelection playerSelector;
	public AudioTransition audioHandler;
	public bool loadingLevel;
	public GameObject baseButton;

	// Use this for initialization
	void Start () {
		if(GameManager.PLAY_MODE != GameMode.PVP_FRIENDS) {
			GameManager.PLAY_MODE = GameMode.REALTIME;
		}
		GameManager.NUM_OF_PLAY_LOADS++;
		// The ad appears only on the visit whose count equals the configured minimum, not on later
		// ones.
		if(Config.ADS_ENABLED && GameManager.NUM_OF_PLAY_LOADS == Config.MIN_NUM_PLAY_LOADS) {
			AdManager.Instance.ShowInterstitial();
        }
        if(GameManager.PLAY_MODE == GameMode.PVP_FRIENDS) {
			baseButton.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// loadingLevel makes the coroutine start once, although Update keeps polling both flags
		// every frame.
		if (!loadingLevel && deckSelector.isLoadNextLevel() && playerSelector.isLoadNextLevel()) {
			StartCoroutine(CheckSelections());
			loadingLevel = true;
		}
	}

	IEnumerator CheckSelections(){
		yield return new WaitForSeconds (2f);
		Helper.Log (Time.time+": starting to fade out with game mode: "+GameManager.PLAY_MODE);
		// PVP_RANDOM loads "PvPRealtime", TURNBASED loads "TurnPlay", and any other mode,
		// including REALTIME and PVP_FRIENDS, loads "RealTime".
		if (GameManager.PLAY_MODE == GameMode.PVP_RANDOM) {
			StartCoroutine (audioHandler.FadeAndLoadNextLevel (GetComponent<AudioSource> (), "PvPRealtime"));
		} 
		else if (GameManager.PLAY_MODE == GameMode.TURNBASED) {
			StartCoroutine (audioHandler.FadeAndLoadNextLevel (GetComponent<AudioSource> (), "TurnPlay"));
		} else {
			StartCoroutine (audioHandler.FadeAndLoadNextLevel (GetComponent<AudioSource> (), "RealTime"));
		}
	}

	public void SetRealTimeGameMode(){
		// Toggles fire when turned on and off; only the one being switched on changes the mode.
		if (UIToggle.current.value)
			GameManager.PLAY_MODE = GameMode.REALTIME;
	}

	public void SetTurnBasedGameMode(){
		if (UIToggle.current.value)
			GameManager.PLAY_MODE = GameMode.TURNBASED;
	}

	void OnBackToMenu() {
		Helper.Log ("back to menu-leaving room");
		playerSelector.OnBackToMenu ();
	}

	void OnDestroy () {
	}
}
