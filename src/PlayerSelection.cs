using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// Entry menu for picking a deck and an AI or human opponent.
/// </summary>
public class PlayerSelection : MonoBehaviour {
	public GameObject playerModeSelector; //Human player or AI player
	public DeckSelection deckSelector; //Deck Selection
	public AISelection aiSelector; //AI selection menu
	public PvpSelection pvpSelector; //PVP selection menu
	public GameObject multiplayer;
	public UIButton startGameButton; //START GAME button

	//Game starts in this menu
	void Start() {
		// Friend challenges skip the mode chooser and open the multiplayer panel, with Start
		// disabled until ready.
		if(GameManager.PLAY_MODE == GameMode.PVP_FRIENDS){
			playerModeSelector.SetActive(false); 
			multiplayer.SetActive(true);
			ToggleStartGameButton(false);
		}
		// Config is loaded before deck selection is shown.
		Helper.LoadConfig(); 
		deckSelector.gameObject.SetActive(true); //Enable deck selection menu
	}

	/// <summary>
	/// Determines whether the is load next level.
	/// </summary>
	/// <returns><c>true</c> if this instance is load next level; otherwise, <c>false</c>.</returns>
	public bool isLoadNextLevel()
	{
		// True when either the AI or the PvP selector is ready to load the match.
		return aiSelector.LoadNextLevel || pvpSelector.LoadNextLevel;
	}


	//Show AI opponents screen
	public void ShowAIOpponents() {
		deckSelector.gameObject.SetActive(true);
		playerModeSelector.SetActive( true );
		pvpSelector.gameObject.SetActive(false);
		aiSelector.SetAIOpponent();
	}

	public void ShowPlayerOpponents() {
		// PvP opponents use their own screen, so deck and mode pickers are hidden.
		deckSelector.gameObject.SetActive(false);
		playerModeSelector.SetActive( false );
		aiSelector.gameObject.SetActive(false);
		pvpSelector.gameObject.SetActive( true );
	}

	public void ToggleStartGameButton( bool enabled ) {
		// Wiggles the button on both enable and disable.
		StartCoroutine( ParticleEffects.Wiggle( startGameButton.gameObject, 0.6f ) );
		startGameButton.isEnabled = enabled;
	}

	public void OnBackToMenu(){
		Helper.Log("back to menu-leaving room");
		pvpSelector.OnBackToMenu();
	}

}
