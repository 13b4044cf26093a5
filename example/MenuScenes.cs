using System.Linq;
using UnityEngine;

/// <summary>The play selection and game-over scenes.</summary>
public static partial class Scenes
{
	static GameObject DeckDisplayPrefab, PlayerDisplayPrefab;

	static void RegisterMenus()
	{
		DeckDisplayPrefab = EngineHost.Prefab("DeckDisplay");
		DeckDisplay deck = DeckDisplayPrefab.AddComponent<DeckDisplay>();
		deck.deckNameLabel = Label(DeckDisplayPrefab, "Name");
		deck.deckDescLabel = Label(DeckDisplayPrefab, "Desc");
		deck.highlightSprite = Sprite(DeckDisplayPrefab, "Highlight");
		deck.deckImage = Sprite(DeckDisplayPrefab, "Image");

		PlayerDisplayPrefab = EngineHost.Prefab("PlayerDisplay");
		PlayerDisplay player = PlayerDisplayPrefab.AddComponent<PlayerDisplay>();
		player.playerNameLabel = Label(PlayerDisplayPrefab, "Name");
		player.playerDescLabel = Label(PlayerDisplayPrefab, "Desc");
		player.highlightSprite = Sprite(PlayerDisplayPrefab, "Highlight");
		player.lockImage = Obj("Lock", PlayerDisplayPrefab);

		EngineHost.Scenes["PlaySelection"] = BuildPlaySelection;
		EngineHost.Scenes["GameOver"] = BuildGameOver;
	}

	public static ItemBrowser Browser(GameObject parent)
	{
		ItemBrowser browser = Add<ItemBrowser>(parent, "Deck Browser");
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

		PlayerSelection players = Add<PlayerSelection>(main, "Player Selection");
		players.playerModeSelector = Obj("Player Mode", main);
		players.multiplayer = Obj("Multiplayer", main);
		players.multiplayer.SetActive(false);
		players.startGameButton = Add<UIButton>(main, "Start Game");

		GameObject decks = Obj("Deck Selection", main);
		decks.SetActive(false);
		DeckSelection deckSelection = decks.AddComponent<DeckSelection>();
		deckSelection.deckDisplayPrefab = DeckDisplayPrefab;
		deckSelection.deckGrid = Add<UITable>(decks, "Decks");
		deckSelection.deckBrowser = Browser(main);
		deckSelection.deckBrowser.gameObject.SetActive(false);
		deckSelection.cardPrefab = HandCardPrefab;
		deckSelection.specialCardPrefab = SpecialCardPrefab;
		deckSelection.strategyCardPrefab = StrategyCardPrefab;
		deckSelection.loader = LoaderPrefab;
		deckSelection.msgWindowPrefab = MsgWindowPrefab;
		deckSelection.firstUseMsg = Obj("First Use", decks);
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

		players.deckSelector = deckSelection;
		players.aiSelector = ai;
		players.pvpSelector = pvpSelection;
		selection.deckSelector = deckSelection;
		selection.playerSelector = players;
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
		main.AddComponent<MenuHandler>();
	}

	/// <summary>A click on the object, as the player's tap would give.</summary>
	public static void Click(GameObject target) { target.SendMessage("OnClick"); }

	public static GameObject Deck(string name) { return Object.FindObjectsOfType<DeckDisplay>().First(d => d.deckDef.Name == name).gameObject; }

	public static GameObject Opponent(string name) { return Object.FindObjectsOfType<PlayerDisplay>().First(p => p.playerDef.Name == name).gameObject; }
}
