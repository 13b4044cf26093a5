/*
 * Walks the menu, play selection and game-over scenes for a player signed in through
 * PlayFabBackend with the starter bundle and one saved deck. SignedIn prepares the account, its
 * stored deck list and Photon before any scene loads. OpenPlaySelection then gives PlaySelection
 * three frames to build its deck and opponent lists. The tests check deck highlighting and
 * browsing, opponent locking by the last won level, the choice of match scene and the game-over
 * rewards.
 */
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

public class SelectionTests : GameTest
{
	PlayFabAccount account;

	/// <summary>A signed-in player with the starter bundle and one saved deck.</summary>
	void SignedIn()
	{
		account = Account();
		PlayFabBackend.LoginWithEmailAddress(new LoginWithEmailAddressRequest { Email = account.Email, Password = "secret123" });
		PlayFabBackend.CloudScripts["grantStarterBundle"](account, new PlayFab.Json.JsonObject(), null);
		// The saved deck holds three fire_imp and one trinity. The browser test reads these back
		// as three hand cards and one strategy card.
		account.ReadOnlyData["decks"] = "[{\"id\":\"d1\",\"name\":\"My Deck\",\"cards\":[{\"card\":\"fire_imp\",\"count\":3},{\"card\":\"trinity\",\"count\":1}]}]";
		// Fetched after the deck list is stored, so My Deck is among the data it reads.
		GameManager.FetchAndSetPlayFabUser(null, null);
		Scenes.PhotonManager(true);
		EngineHost.RunFrame();
	}

	void OpenPlaySelection()
	{
		Application.LoadLevel("PlaySelection");
		EngineHost.RunFrames(3);
	}

	[Theory]
	[InlineData("MainMenu", "PlaySelection", "PlaySelection")]
	[InlineData("MainMenu", "Collection", "DeckBuilder")]
	[InlineData("Leaderboard", "MainMenu", "MainMenu")]
	public void AMenuButtonLoadsItsScene(string from, string message, string scene)
	{
		EngineHost.LoadScene(from);
		EngineHost.RunFrame();

		Object.FindObjectsOfType<MenuButton>().First(b => b.message == message).gameObject.SendMessage("OnPress", true);
		EngineHost.RunFrame();

		Assert.Equal(scene, EngineHost.ActiveScene);
	}

	[Fact]
	public void ThePlayerChoosesADeckAndAnOpponentAndTheMatchStarts()
	{
		SignedIn();
		OpenPlaySelection();
		Assert.Equal(new[] { "Fire and Earth", "My Deck" }, Object.FindObjectsOfType<DeckDisplay>().Select(d => d.deckNameLabel.text).OrderBy(n => n));

		Scenes.Click(Scenes.Deck("My Deck"));
		DeckSelection decks = Find<DeckSelection>();
		Assert.True(decks.aiButton.enabled);
		Assert.True(Scenes.Deck("My Deck").GetComponent<DeckDisplay>().highlightSprite.gameObject.activeSelf);
		// Choosing the saved deck marks it as custom. Choosing Fire and Earth next moves the
		// highlight, and its deck file, fire, is what the match starts with.
		Assert.True(GameManager.PLAYERDECKDEFINITION.IsCustom);
		Scenes.Click(Scenes.Deck("Fire and Earth"));
		Assert.False(Scenes.Deck("My Deck").GetComponent<DeckDisplay>().highlightSprite.gameObject.activeSelf);
		Scenes.Click(Scenes.Opponent("Ember"));
		Until(() => EngineHost.ActiveScene != "PlaySelection");

		Assert.Equal("RealTime", EngineHost.ActiveScene);
		Assert.Equal("fire", GameManager.PLAYERDECKDEFINITION.DeckFile);
		Assert.Equal("Ember", GameManager.OPPONENT.Name);
	}

	[Fact]
	public void ADoubleClickOpensTheDeckInTheBrowser()
	{
		SignedIn();
		OpenPlaySelection();

		Scenes.Deck("My Deck").SendMessage("OnDoubleClick");

		ItemBrowser browser = Find<ItemBrowser>();
		Assert.Equal("My Deck", browser.titleLabel.text);
		Assert.Equal(3, browser.cardGrid.GetComponentsInChildren<PlayerCard>().Length);
		Assert.Single(browser.cardGrid.GetComponentsInChildren<StrategyCardBase>());
		browser.Close();
		Assert.Null(Find<ItemBrowser>());
	}

	[Theory]
	[InlineData(0, new[] { false, true, true })]
	[InlineData(3, new[] { false, false, false })]
	public void OpponentsAboveTheNextLevelAreLocked(int lastWon, bool[] locked)
	{
		SignedIn();
		Helper.SetPreference(GameManager.PREFKEY_LAST_WINNING_LEVEL, lastWon);
		OpenPlaySelection();

		Assert.Equal(locked, Object.FindObjectsOfType<PlayerDisplay>().OrderBy(p => p.playerDef.Level).Select(p => p.locked));
	}

	[Fact]
	public void TheOpponentListIsBuiltAfreshEachTimeItShows()
	{
		SignedIn();
		OpenPlaySelection();
		AISelection selection = Find<AISelection>();

		// The preference changes while the selection is inactive, and the new locks must show once
		// it is active again.
		selection.gameObject.SetActive(false);
		Helper.SetPreference(GameManager.PREFKEY_LAST_WINNING_LEVEL, 3);
		selection.gameObject.SetActive(true);
		EngineHost.RunFrame();

		Assert.Equal(new[] { false, false, false }, Object.FindObjectsOfType<PlayerDisplay>().OrderBy(p => p.playerDef.Level).Select(p => p.locked));
	}

	[Fact]
	public void ALockedOpponentShowsWhyAndIsNotChosen()
	{
		SignedIn();
		OpenPlaySelection();
		// Cleared first, so a null after the click shows that the locked opponent was not chosen.
		GameManager.OPPONENT = null;

		Scenes.Click(Scenes.Opponent("Tempestus"));
		EngineHost.RunFrame();

		Assert.Null(GameManager.OPPONENT);
		Assert.Contains("Defeat the previous opponent to unlock this more powerful opponent!", Messages());
	}

	[Theory]
	[InlineData(1, "Marina")]
	[InlineData(2, "Tempestus")]
	public void SetAIOpponentPicksTheNextLevel(int lastWon, string next)
	{
		SignedIn();
		Helper.SetPreference(GameManager.PREFKEY_LAST_WINNING_LEVEL, lastWon);
		OpenPlaySelection();

		Find<PlayerSelection>().ShowAIOpponents();

		Assert.Equal(next, GameManager.OPPONENT.Name);
		Assert.True(Find<PlayerSelection>().isLoadNextLevel());
	}

	[Fact]
	public void WithEveryOpponentBeatenSetAIOpponentPicksAny()
	{
		SignedIn();
		Helper.SetPreference(GameManager.PREFKEY_LAST_WINNING_LEVEL, 3);
		OpenPlaySelection();

		Find<PlayerSelection>().ShowAIOpponents();

		Assert.True(GameManager.ALL_OPPONENTS_DEFEATED);
		Assert.Contains(GameManager.OPPONENT, GameManager.GetOpponents());
	}

	[Theory]
	[InlineData(false, "RealTime")]
	[InlineData(true, "TurnPlay")]
	public void TheToggleDecidesTheMatchScene(bool turnBased, string scene)
	{
		SignedIn();
		OpenPlaySelection();
		PlaySelection selection = Find<PlaySelection>();
		// The mode setters are called as if from a toggle event, with UIToggle.current set to a
		// toggle whose value is true.
		UIToggle toggle = new GameObject("Toggle").AddComponent<UIToggle>();
		toggle.value = true;
		UIToggle.current = toggle;
		if (turnBased) selection.SetTurnBasedGameMode(); else selection.SetRealTimeGameMode();

		Scenes.Click(Scenes.Deck("Fire and Earth"));
		Scenes.Click(Scenes.Opponent("Ember"));
		Until(() => EngineHost.ActiveScene != "PlaySelection");

		Assert.Equal(scene, EngineHost.ActiveScene);
	}

	[Theory]
	[InlineData(PlayResult.WIN, "Winning", "You defeated Ember!", 50)]
	[InlineData(PlayResult.LOSS, "Losing", "Ember defeated you.", 10)]
	[InlineData(PlayResult.DRAW, "Draw", "Looks like you and Ember were an even match", 20)]
	public void GameOverShowsTheResultAndReportsTheQuest(PlayResult result, string display, string message, int reward)
	{
		SignedIn();
		GameManager.OPPONENT = GameManager.GetOpponents()[0];
		GameManager.PLAY_RESULT = result;
		GameManager.USERWALLET = new System.Collections.Generic.Dictionary<string, int> { { "SL", 100 }, { "GL", 0 } };
		int silver = account.Currency["SL"];

		Application.LoadLevel("GameOver");
		EngineHost.RunFrames(3);

		GameOver gameOver = Find<GameOver>();
		Assert.StartsWith(message, gameOver.finalMsg.text);
		Assert.True(gameOver.transform.Find(display).gameObject.activeSelf);
		Assert.Equal("Ann", gameOver.playerName.text);
		Assert.Equal("+" + reward + " Silver Coins", Find<QuestRewardDisplay>().rewardLabel.text);
		Assert.Equal(silver + reward, account.Currency["SL"]);
		Assert.Equal(100 + reward, GameManager.USERWALLET["SL"]);
	}

	[Fact]
	public void PlayerDataShowsTheNameOnItsLabel()
	{
		PlayerData data = new GameObject("Player").AddComponent<PlayerData>();
		data.labelObject = new GameObject("Name");
		data.labelObject.AddComponent<UILabel>();

		data.SetName("Ann");

		Assert.Equal("Ann", data.labelObject.GetComponent<UILabel>().text);
	}
}
