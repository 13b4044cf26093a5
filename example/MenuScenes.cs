/*
 * Builds the play-selection and game-over scenes on each load, using two row prefabs made once in
 * RegisterMenus. BuildPlaySelection creates the player, deck, AI, online and friends selectors on
 * the main object and links them to each other only once all exist. FriendsPanel reads the deck
 * selection's title and the player mode selector, so it runs after both are made. BuildGameOver
 * puts the result display and a Continue button on the main object. The public helpers find decks
 * and opponents by name and click them.
 */
using System.Linq;
using UnityEngine;

/// <summary>The play selection and game-over scenes.</summary>
public static partial class Scenes
{
	/// <summary>
	/// Made once and shared: every play-selection build gives these to DeckSelection and
	/// AISelection as their row prefabs.
	/// </summary>
	static GameObject DeckDisplayPrefab, PlayerDisplayPrefab;

	static void RegisterMenus()
	{
		DeckDisplayPrefab = EngineHost.Prefab("DeckDisplay");
		DeckDisplay deck = DeckDisplayPrefab.AddComponent<DeckDisplay>();
		deck.deckNameLabel = Label(DeckDisplayPrefab, "Name");
		deck.deckDescLabel = Label(DeckDisplayPrefab, "Desc");
		deck.highlightSprite = Sprite(DeckDisplayPrefab, "Highlight");
		// Both row prefabs start with their highlight hidden, so copies made from them start
		// unhighlighted.
		deck.highlightSprite.gameObject.SetActive(false);
		deck.deckImage = Sprite(DeckDisplayPrefab, "Image");

		PlayerDisplayPrefab = EngineHost.Prefab("PlayerDisplay");
		PlayerDisplay player = PlayerDisplayPrefab.AddComponent<PlayerDisplay>();
		player.playerNameLabel = Label(PlayerDisplayPrefab, "Name");
		player.playerDescLabel = Label(PlayerDisplayPrefab, "Desc");
		player.highlightSprite = Sprite(PlayerDisplayPrefab, "Highlight");
		player.highlightSprite.gameObject.SetActive(false);
		player.lockImage = Obj("Lock", PlayerDisplayPrefab);

		EngineHost.Scenes["PlaySelection"] = BuildPlaySelection;
		EngineHost.Scenes["GameOver"] = BuildGameOver;
	}

	/// <summary>The deck browser on the given object: its card grid and title.</summary>
	static ItemBrowser Browser(GameObject go)
	{
		ItemBrowser browser = go.AddComponent<ItemBrowser>();
		browser.cardGrid = Add<UIGrid>(browser.gameObject, "Cards");
		browser.titleLabel = Label(browser.gameObject, "Title");
		return browser;
	}

	static void BuildPlaySelection()
	{
		Persistent();
		GameObject main = MainObject();
		Obj("Ads", main).AddComponent<AdManager>();
		PlaySelection selection = main.AddComponent<PlaySelection>();
		selection.audioHandler = Transition(main);
		selection.baseButton = Obj("Base Button", main);
		MenuButton(main, "Back", "MainMenu");

		PlayerSelection players = Add<PlayerSelection>(main, "Player Selection");
		players.playerModeSelector = Obj("Player Mode", main);
		players.multiplayer = Obj("Multiplayer", main);
		players.multiplayer.SetActive(false);
		players.startGameButton = Add<UIButton>(main, "Start Game");
		players.startGameButton.gameObject.AddComponent<BeginMatch>();

		GameObject decks = Obj("Deck Selection", main);
		decks.SetActive(false);
		DeckSelection deckSelection = decks.AddComponent<DeckSelection>();
		deckSelection.deckDisplayPrefab = DeckDisplayPrefab;
		deckSelection.deckGrid = Add<UITable>(decks, "Decks");
		// The deck browser sits under the main object, not under the hidden deck selection, and is
		// hidden on its own.
		deckSelection.deckBrowser = Browser(Obj("Deck Browser", main));
		deckSelection.deckBrowser.gameObject.SetActive(false);
		deckSelection.cardPrefab = HandCardPrefab;
		deckSelection.specialCardPrefab = SpecialCardPrefab;
		deckSelection.strategyCardPrefab = StrategyCardPrefab;
		deckSelection.loader = LoaderPrefab;
		deckSelection.msgWindowPrefab = MsgWindowPrefab;
		deckSelection.firstUseMsg = Obj("First Use", decks);
		// The three mode buttons are colliders added under the player mode selector object but
		// held by the deck selection.
		deckSelection.aiButton = Add<BoxCollider>(players.playerModeSelector, "AI Button");
		deckSelection.pvpButton = Add<BoxCollider>(players.playerModeSelector, "PVP Button");
		deckSelection.challengeButton = Add<BoxCollider>(players.playerModeSelector, "Challenge Button");
		deckSelection.playerSelection = players;
		deckSelection.deckTitle = Label(decks, "Title");

		AISelection ai = Add<AISelection>(main, "AI Selection");
		ai.msgWindowPrefab = MsgWindowPrefab;
		ai.playerDisplayPrefab = PlayerDisplayPrefab;
		ai.playerGrid = Add<UITable>(ai.gameObject, "Opponents");

		GameObject pvp = Obj("PVP Selection", main);
		pvp.SetActive(false);
		PvpSelection pvpSelection = pvp.AddComponent<PvpSelection>();
		pvpSelection.statusLabel = Label(pvp, "Status");

		FBController facebook = Add<FBController>(main, "Facebook");
		facebook.deckSelector = decks;
		facebook.msgWindowPrefab = MsgWindowPrefab;
		// The panel is stored on the Facebook controller and also holds that controller, so the
		// two refer to each other.
		facebook.friendsPanel = FriendsPanel(main, players, deckSelection, selection, facebook);

		players.deckSelector = deckSelection;
		players.aiSelector = ai;
		players.pvpSelector = pvpSelection;
		// PlaySelection and PlayerSelection both hold the same deck selection.
		selection.deckSelector = deckSelection;
		selection.playerSelector = players;
	}

	static ChallengeFriendsPanel FriendsPanel(GameObject main, PlayerSelection players, DeckSelection decks, PlaySelection selection, FBController facebook)
	{
		GameObject friends = Obj("Friends Panel", main);
		friends.SetActive(false);
		ChallengeFriendsPanel panel = friends.AddComponent<ChallengeFriendsPanel>();
		// The panel shares the player mode selector and deck title created in BuildPlaySelection
		// rather than making its own.
		panel.playSelector = players.playerModeSelector;
		panel.deckSelectionObject = decks.gameObject;
		// These two row prefabs are made again on each play-selection build, unlike the prefabs
		// from RegisterMenus.
		panel.friendsBtnPrefab = EngineHost.Prefab("Friends Button");
		panel.fbUserPrefab = EngineHost.Prefab("Friend Row");
		ChallengeFriendData row = panel.fbUserPrefab.AddComponent<ChallengeFriendData>();
		row.nameLbl = Label(panel.fbUserPrefab, "Name");
		row.statusLabel = Label(panel.fbUserPrefab, "Status");
		row.profilePic = Add<UITexture>(panel.fbUserPrefab, "Picture");
		row.online = Obj("Online", panel.fbUserPrefab);
		row.offline = Obj("Offline", panel.fbUserPrefab);
		row.selected = Sprite(panel.fbUserPrefab, "Selected");
		panel.inviteButton = Add<UIButton>(friends, "Invite");
		panel.fbLoginButton = Obj("Facebook Login", friends);
		panel.fbOnlineButton = Obj("Facebook Online", friends);
		panel.message = Obj("Message", friends);
		Label(panel.message, "Text");
		panel.message.SetActive(false);
		panel.friendsBtnParent = Add<UIGrid>(friends, "Friends").transform;
		panel.steamOnline = Obj("Steam Online", friends);
		panel.screenTitle = Label(main, "Screen Title");
		panel.deckTitle = decks.deckTitle;
		panel.statusPanel = Obj("Status", friends);
		panel.connectionMessage = Label(panel.statusPanel, "Connection Message");
		GameObject buttons = Obj("Buttons", panel.statusPanel);
		// Six empty children, Button 0 to Button 5, go under the status panel's Buttons object.
		for (int i = 0; i < 6; i++) Obj("Button " + i, buttons);
		panel.statusPanel.SetActive(false);
		// The timer label is added after the status panel is hidden, and as its child it is hidden
		// with it.
		panel.timerLabel = Label(panel.statusPanel, "Timer");
		panel.challengeButton = Add<UIButton>(friends, "Challenge");
		panel.promptWindowPrefab = PromptPrefab;
		panel.loaderPrefab = LoaderPrefab;
		panel.deckSelection = decks;
		panel.playSelection = selection;
		panel.fbController = facebook;
		return panel;
	}

	static void BuildGameOver()
	{
		Persistent();
		GameObject main = MainObject();
		QuestRewardDisplay quest = main.AddComponent<QuestRewardDisplay>();
		quest.rewardLabel = Label(main, "Reward");
		quest.msgWindowPrefab = MsgWindowPrefab;
		GameOver gameOver = main.AddComponent<GameOver>();
		gameOver.finalMsg = Label(main, "Final Message");
		gameOver.winningDisplay = Obj("Winning", main);
		gameOver.losingDisplay = Obj("Losing", main);
		gameOver.drawDisplay = Obj("Draw", main);
		gameOver.playerName = Label(main, "Player Name");
		gameOver.opponentName = Label(main, "Opponent Name");
		// The Continue button carries the MainMenu message and, through the added click listener,
		// also calls ResetRooom on the ResetPhotonRoom placed on its own object.
		ResetPhotonRoom reset = MenuButton(main, "Continue", "MainMenu").gameObject.AddComponent<ResetPhotonRoom>();
		UIEventListener.Get(reset.gameObject).onClick += go => reset.ResetRooom();
	}

	/// <summary>A click on the object, as the player's tap would give.</summary>
	public static void Click(GameObject target) { target.SendMessage("OnClick"); }

	/// <summary>
	/// Matches on deckDef.Name, not the label text. First throws InvalidOperationException when no
	/// deck has that name.
	/// </summary>
	public static GameObject Deck(string name) { return Object.FindObjectsOfType<DeckDisplay>().First(d => d.deckDef.Name == name).gameObject; }

	/// <summary>
	/// Opponents are matched the same way, on playerDef.Name, and locked ones are found too.
	/// </summary>
	public static GameObject Opponent(string name) { return Object.FindObjectsOfType<PlayerDisplay>().First(p => p.playerDef.Name == name).gameObject; }
}
