/*
 * Drives the DeckBuilder scene for a signed-in account and checks the collection browser: paging
 * and filters, the card detail, building, saving, reopening and deleting a deck, the deck rules
 * and their messages, a null owned-card result, and atlas cleanup. OwnCards signs in, grants cards
 * and marks the starter bundle claimed. OpenCollection loads the scene and waits until loading
 * ends with a page shown. BuildDeck chains the two and taps each card into a new deck. The fields
 * account, browser and list are set by these helpers before any test reads them.
 */
using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

public class CollectionTests : GameTest
{
	PlayFabAccount account;
	CollectionBrowser browser;
	DeckCardList list;

	void OpenCollection(string scene = "DeckBuilder", int pageSize = 18)
	{
		// One frame runs before the browser is looked up, and the page size is set before the wait
		// for the first page.
		Application.LoadLevel(scene);
		EngineHost.RunFrame();
		browser = Find<CollectionBrowser>();
		browser.pageSize = pageSize;
		list = browser.cardList;
		Until(() => Find<Loading>() == null && Scenes.Page().Count > 0);
	}

	void OwnCards(params string[] cards)
	{
		account = SignIn(Account());
		foreach (string card in cards) Grant(account, card, 1);
		// With the bundle marked claimed, only the granted cards make up the collection, whereas
		// the first test leaves it unset and sees 17 cards.
		Helper.SetPreference(GameManager.PREFKEY_CLAIMED_STARTER_BUNDLE, 1);
	}

	/// <summary>Owns the cards and taps each into a new deck.</summary>
	void BuildDeck(params string[] cards)
	{
		OwnCards(cards);
		OpenCollection();
		browser.SwitchToDeckBuilder();
		// Each id is tapped once, so an id given twice adds two copies.
		foreach (string id in cards) Scenes.Click(Scenes.Browsed(id).gameObject);
	}

	/// <summary>
	/// Reads the count label of a browsed card; in the deck builder it drops as copies go into the
	/// deck, for example two owned imps both added read "0".
	/// </summary>
	static string Count(BrowsedCard card) { return card.transform.Find("Counter/Count").GetComponent<UILabel>().text; }

	[Fact]
	public void TheCollectionShowsEachOwnedCardOnceWithItsCount()
	{
		account = SignIn(Account());
		OpenCollection();

		Assert.True(account.StarterBundleClaimed);
		Assert.Equal(1, PlayerPrefs.GetInt(GameManager.PREFKEY_CLAIMED_STARTER_BUNDLE));
		Assert.Equal(17, Scenes.Page().Count);
		Assert.Single(Scenes.Page(), c => c.GetId() == "fire_imp");
		Assert.Equal("1", Count(Scenes.Browsed("fire_imp")));
		Assert.DoesNotContain(Scenes.Page(), c => c.GetId() == "energy_well");
	}

	[Fact]
	public void PagesAndFiltersNarrowTheCollection()
	{
		// Eight grants give seven distinct cards, so with three per page the pages hold 3, 3 and
		// 1.
		OwnCards("fire_imp", "fire_imp", "fire_drake", "fire_lord", "water_sprite", "inferno", "tempest", "gale_witch");
		OpenCollection(pageSize: 3);
		Assert.Equal("2", Count(Scenes.Browsed("fire_imp")));
		Assert.Equal(3, Scenes.Page().Count);
		Assert.False(browser.prevButton.activeSelf);

		browser.NextPage();
		browser.NextPage();
		Assert.Single(Scenes.Page());
		Assert.False(browser.nextButton.activeSelf);
		browser.PrevPage();
		Assert.Equal(3, Scenes.Page().Count);

		// Selector values take effect only when OnValueChange is called.
		browser.typeSelector.value = "Combos";
		browser.OnValueChange();
		Assert.Equal(new[] { "inferno", "tempest" }, Scenes.Page().Select(c => c.GetId()).OrderBy(id => id));
		Assert.Equal("Type: Combos", browser.typeSelected.text);

		browser.typeSelector.value = "Battlecards";
		browser.raritySelector.value = "Rare";
		browser.OnValueChange();
		Assert.Equal(new[] { "fire_drake", "gale_witch" }, Scenes.Page().Select(c => c.GetId()).OrderBy(id => id));

		browser.seriesSelector.value = "Skies";
		browser.OnValueChange();
		Assert.Equal(new[] { "gale_witch" }, Scenes.Page().Select(c => c.GetId()));
	}

	[Fact]
	public void ADoubleClickOpensTheCardDetail()
	{
		OwnCards("fire_drake", "inferno");
		OpenCollection();

		Scenes.Browsed("fire_drake").gameObject.SendMessage("OnDoubleClick");
		Scenes.Browsed("inferno").gameObject.SendMessage("OnDoubleClick");
		EngineHost.RunFrame();

		DetailCard detail = Find<DetailCard>();
		Assert.Equal("Energy Cost: 4", detail.costText.text);
		Assert.Equal("[b]Charging[/b]", detail.displayTable.GetComponentInChildren<AbilityDisplay>().abilityName.text);
		Assert.Equal("Attack: 6", Find<StrategyDetailCard>().attackLabel.text);
	}

	[Fact]
	public void APlayerBuildsSavesReopensAndDeletesADeck()
	{
		BuildDeck("fire_imp", "fire_imp", "inferno", "fire_drake", "fire_drake", "stone_golem");
		Assert.Equal("0", Count(Scenes.Browsed("fire_imp")));
		// Six taps give four rows in the deck list, one for each distinct card, so duplicates
		// share a row.
		Assert.Equal(4, list.cardGrid.transform.childCount);

		// Clicking the imp row removes one copy and the owned count returns to 1; the imp is then
		// tapped back in before saving.
		list.transform.Find("Cards/fire_imp").SendMessage("OnClick");
		Frames(0.5f);
		Assert.Equal("1", Count(Scenes.Browsed("fire_imp")));
		Scenes.Click(Scenes.Browsed("fire_imp").gameObject);
		list.deckName.value = "Blaze";
		list.SaveDeck();
		Frames(0.5f);

		// The deck is saved as JSON text under decks in the account's read-only data, and after
		// the delete that text is an empty array.
		Assert.Contains("\"name\":\"Blaze\"", account.ReadOnlyData["decks"]);
		DeckListItem row = browser.deckList.decks.Single();
		Assert.Equal("Blaze", row.nameLabel.text);
		Assert.True(browser.deckList.gameObject.activeSelf);

		Scenes.Click(row.gameObject);
		Assert.Equal("Blaze", list.deckName.value);
		// Reopening the saved deck fills the builder again, so both imps count as in use.
		Assert.Equal("0", Count(Scenes.Browsed("fire_imp")));
		list.DeleteDeck();
		Frames(0.5f);

		Assert.Empty(browser.deckList.decks);
		Assert.False(browser.IsDeckSaved(row.deckId));
		Assert.Equal("[]", account.ReadOnlyData["decks"]);
	}

	[Fact]
	public void ASavedDeckIsOfferedInThePlaySelection()
	{
		// Three imps and two drakes are five non-combo cards, a full hand, and the match later
		// deals five.
		BuildDeck("fire_imp", "fire_imp", "fire_imp", "fire_drake", "fire_drake");
		list.deckName.value = "Blaze";
		list.SaveDeck();
		Frames(0.5f);

		Application.LoadLevel("PlaySelection");
		Until(() => Object.FindObjectsOfType<DeckDisplay>().Length > 0);
		Scenes.Click(Object.FindObjectsOfType<DeckDisplay>().Single(d => d.deckDef.Name == "Blaze").gameObject);
		Scenes.Click(Scenes.Opponent("Ember"));
		Until(() => EngineHost.ActiveScene == "RealTime");
		EngineHost.RunFrames(2);

		Assert.Equal(5, Scenes.Hand(Scenes.Side(1)).Count);
	}

	[Fact]
	public void ADeckShorterThanAHandIsNotSaved()
	{
		// Only four of the five cards are not combos, so the save is refused and nothing is
		// written under decks.
		BuildDeck("fire_imp", "fire_imp", "fire_imp", "fire_drake", "inferno");

		list.SaveDeck();
		Frames(0.5f);

		Assert.Contains("A deck needs at least 5 cards that are not combo cards, a full hand.", Messages());
		Assert.False(account.ReadOnlyData.ContainsKey("decks"));
		Assert.Empty(browser.deckList.decks);
	}

	[Fact]
	public void ACardOverTheDuplicateLimitIsRefused()
	{
		OwnCards("fire_imp", "fire_imp", "fire_imp", "fire_imp");
		OpenCollection();
		browser.SwitchToDeckBuilder();
		// Three copies reach the limit and the card's label dims to alpha 0.4; the fourth tap is
		// refused, leaving one of the four owned copies uncounted in the deck.
		for (int i = 0; i < 3; i++) Scenes.Click(Scenes.Browsed("fire_imp").gameObject);
		Assert.Equal(0.4f, Scenes.Browsed("fire_imp").GetComponentInChildren<UILabel>().alpha);

		Scenes.Click(Scenes.Browsed("fire_imp").gameObject);

		Assert.Contains("A deck can hold at most 3 copies of a card.", Messages());
		Assert.Equal("1", Count(Scenes.Browsed("fire_imp")));
	}

	[Fact]
	public void ACardOverItsCategoryCountIsRefused()
	{
		// Nine Fire cards meet a limit of 8, so the ninth tap is refused; a single message shows
		// the refusal happened once, and ash_walker keeps one copy.
		OwnCards("fire_imp", "fire_imp", "fire_imp", "fire_drake", "fire_drake", "fire_drake", "ash_walker", "ash_walker", "ash_walker");
		OpenCollection();
		browser.SwitchToDeckBuilder();
		foreach (string id in new[] { "fire_imp", "fire_drake", "ash_walker" })
			for (int i = 0; i < 3; i++) Scenes.Click(Scenes.Browsed(id).gameObject);

		Assert.Equal(new[] { "A deck can hold at most 8 Fire cards." }, Messages());
		Assert.Equal("1", Count(Scenes.Browsed("ash_walker")));
	}

	[Theory]
	[InlineData("trinity", 2, "Trinity - Combo can be in a deck only once.")]
	[InlineData("fire_imp", 1, "You have no more copies of Fire Imp.")]
	public void ASecondCopyIsRefusedWhenItMayNotJoin(string id, int owned, string message)
	{
		OwnCards(Enumerable.Repeat(id, owned).ToArray());
		OpenCollection();
		browser.SwitchToDeckBuilder();
		Scenes.Click(Scenes.Browsed(id).gameObject);

		Scenes.Click(Scenes.Browsed(id).gameObject);

		Assert.Contains(message, Messages());
	}

	[Fact]
	public void ANullCardListEndsTheLoading()
	{
		OwnCards("fire_imp");
		// The cloud script is replaced with one that returns null and is restored in finally, so
		// later tests get the original back.
		var getOwnedCards = PlayFabBackend.CloudScripts["getOwnedCards"];
		PlayFabBackend.CloudScripts["getOwnedCards"] = (a, args, raw) => null;
		try {
			Application.LoadLevel("DeckBuilder");
			EngineHost.RunFrames(3);
			Until(() => Find<Loading>() == null);
			Assert.Empty(Scenes.Page());
		} finally {
			PlayFabBackend.CloudScripts["getOwnedCards"] = getOwnedCards;
		}
	}

	[Fact]
	public void ANewAtlasReleasesThePreviousTextureAndMaterial()
	{
		// After a second atlas is built and a frame runs, the first material and texture compare
		// equal to null, which is how Unity's overloaded equality reports a destroyed object.
		AtlasCache cache = new GameObject("Atlas Cache").AddComponent<AtlasCache>();
		EngineHost.RunFrame();
		cache.GenerateAtlas(new[] { "fire_imp" });
		Material material = cache.Current.spriteMaterial;
		Texture texture = cache.Current.texture;

		cache.GenerateAtlas(new[] { "water_sprite" });
		EngineHost.RunFrame();

		Assert.True(material == null);
		Assert.True(texture == null);
	}
}
