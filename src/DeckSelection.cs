/*
 * Fetches the player's owned decks through a PlayFab cloud script, shows each one as a clickable
 * entry in an NGUI grid, and records the clicked deck as the player's deck. Start turns off the
 * three play buttons and calls GetUserDecks, which shows a loader under "Main"; the success
 * callback turns the JSON into DeckDefinition objects and hands them to ShowDecks, which attaches
 * click handlers. A single click highlights the deck, stores it in GameManager, re-enables and
 * wiggles the buttons and raises the flag read through isLoadNextLevel, while a double click opens
 * the deck browser.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

public class DeckSelection : MonoBehaviour {

	public GameObject deckDisplayPrefab;
	public UITable deckGrid;
	public ItemBrowser deckBrowser;
	public GameObject cardPrefab;
	public GameObject specialCardPrefab;
	public GameObject strategyCardPrefab;
	public GameObject loader;
	public GameObject msgWindowPrefab;
	public GameObject firstUseMsg;
	public BoxCollider aiButton;
	public BoxCollider pvpButton;
	public BoxCollider challengeButton;
	public PlayerSelection playerSelection;
	public UILabel deckTitle;
	private bool LoadNextLevel = false;
	private GameObject newGameObject;
	private GameObject mainRoot;
    /// <summary>
    /// Last clicked entry; its highlight is switched off before another deck is highlighted or when
    /// DeselectDeck runs, so only one entry stays highlighted.
    /// </summary>
    private DeckDisplay prevSelectedDeck;

    // Use this for initialization
	void Start () {
		mainRoot = GameObject.Find("Main");
		aiButton.enabled = false;
		pvpButton.enabled = false;
		challengeButton.enabled = false;

		List<DeckDefinition> decks = new List<DeckDefinition>();
		GetUserDecks ();
		firstUseMsg.SetActive (GameManager.IS_NEW_USER);
		if (GameManager.IS_NEW_USER && decks.Count > 0) {
			deckBrowser.ShowDeckBrowser (decks [0], cardPrefab, specialCardPrefab, strategyCardPrefab);
		}
		if(GameManager.PLAY_MODE == GameMode.PVP_FRIENDS) {
			deckTitle.text = "Select Your Deck and Start Game";
		}
	}

    public void ShowDecks(List<DeckDefinition> decks) {
		foreach(DeckDefinition deck in decks) {
			newGameObject = NGUITools.AddChild(deckGrid.gameObject, deckDisplayPrefab);
			// Combines id and name so the log lines in the click handlers identify the deck.
			newGameObject.name = deck.sID+"-"+deck.Name;
			DeckDisplay deckDisplay = newGameObject.GetComponent<DeckDisplay>();
			deckDisplay.deckDef = deck;

			// Handlers are added with +=, so each entry created here gets exactly one click and
			// one double-click subscription.
			UIEventListener.Get(newGameObject).onClick += OnDeckSelection;
			UIEventListener.Get(newGameObject).onDoubleClick += OnDoubleClick;
		}
		deckGrid.Reposition ();
    }

	private void OnDeckSelection (GameObject buttonObject) {
		PVPMultiplayer.Instance.DeckSelected (true);
		if(GameManager.PLAY_MODE == GameMode.PVP_FRIENDS) {
			playerSelection.ToggleStartGameButton(true);
		}
		Helper.Log("selected: "+buttonObject.name);
		if (prevSelectedDeck != null) {
			prevSelectedDeck.highlightSprite.gameObject.SetActive (false);
		}
		DeckDisplay deckDisplay = buttonObject.GetComponent<DeckDisplay> ();
		deckDisplay.highlightSprite.gameObject.SetActive(true);
        prevSelectedDeck = deckDisplay;
		// The chosen definition is kept in GameManager.
		GameManager.PLAYERDECKDEFINITION = prevSelectedDeck.deckDef;
        // Read through isLoadNextLevel; PlaySelection starts loading the next scene only once this
        // and the player selector's flag are both true.
        LoadNextLevel = true;
		aiButton.enabled = true;
		StartCoroutine (ParticleEffects.Wiggle (pvpButton.gameObject, 0.6f));
		pvpButton.enabled = true;
		StartCoroutine (ParticleEffects.Wiggle (aiButton.gameObject, 0.6f));
		challengeButton.enabled = true;
		StartCoroutine (ParticleEffects.Wiggle (challengeButton.gameObject, 0.6f));
	}


	protected virtual void OnDoubleClick(GameObject buttonObject){
		Helper.Log ("on double click: "+buttonObject.name);
		DeckDisplay deckDisplay = buttonObject.GetComponent<DeckDisplay> ();
		deckBrowser.ShowDeckBrowser (deckDisplay.deckDef, cardPrefab, specialCardPrefab, strategyCardPrefab);
	}

	public bool isLoadNextLevel() {
        return LoadNextLevel;
    }

	void GetUserDecks (){
		GameObject loaderClone = GetLoader ();
		PlayFab.ClientModels.ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest() {
			FunctionName = "getOwnedDeckDefinitions",
			FunctionParameter = new { ownOnly = true}
		};
		PlayFabClientAPI.ExecuteCloudScript(request, 
			(PlayFab.ClientModels.ExecuteCloudScriptResult response) => {
				// The loader is destroyed first on both the success and error paths, so it never
				// stays on screen after a reply.
				NGUITools.Destroy(loaderClone);
				List<DeckDefinition> decks = new List<DeckDefinition>();
				// With no function result the whole response is logged as JSON and the grid stays
				// empty.
				if(response.FunctionResult == null) {
					Debug.LogError(PlayFab.Json.JsonWrapper.SerializeObject(response));
					return; // Error occured
				}

				foreach(PlayFab.Json.JsonObject deck in (List<System.Object>)response.FunctionResult) {
					DeckDefinition deckDef;
					// A deck that carries a "cards" array is built from those cards; otherwise it
					// is built from its description and jsonFileLocation.
					if(deck["cards"] != null) {
						deckDef = new DeckDefinition((string)deck["id"],(string)deck["name"],
							(PlayFab.Json.JsonArray)deck["cards"],(string)deck["iconName"]);
					}
					else {
						deckDef = new DeckDefinition((string)deck["id"],(string)deck["name"],
							(string)deck["description"],(string)deck["iconName"],(string)deck["jsonFileLocation"]);
					}
					decks.Add(deckDef);
				}
				ShowDecks(decks);
				return;
			},
			(PlayFabError err) => {
				NGUITools.Destroy(loaderClone);
				Helper.ShowPlayFabError(err, mainRoot, msgWindowPrefab);
				return;
			},
			null, null);
	}

	private GameObject GetLoader() {
		GameObject loaderClone = NGUITools.AddChild(mainRoot, loader);
		return loaderClone;
	}

	public void CloseFirstUseMsg() {
		firstUseMsg.SetActive (false);
		GameManager.IS_NEW_USER = false;
	}

	/// <summary>
	/// Clears only the highlight and the flag; the stored deck definition, prevSelectedDeck and the
	/// enabled buttons are left as they are.
	/// </summary>
	public void DeselectDeck() {
		if (prevSelectedDeck != null) {
			prevSelectedDeck.highlightSprite.gameObject.SetActive (false);
		}
		LoadNextLevel = false;
	}
}
