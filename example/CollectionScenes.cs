/*
 * Builds the collection screens. RegisterCollection makes three row prefabs once and registers
 * three scene builders. Each builder calls BuildCollection, which puts a CollectionBrowser on the
 * main object and hangs a deck card list, a deck list and a pack opener off it, each pointing back
 * to the browser. The crafting flag sets allowCrafting and adds a CraftingController that shares
 * the list's selected-cards label. RegisterCollection copies CardDetailPrefab and
 * StrategyDetailPrefab, so RegisterMatch must have set them first, or the list item prefab keeps
 * nulls.
 */
using System.Linq;
using UnityEngine;

/// <summary>The collection scenes: DeckBuilder (browse, build decks, open packs) and Crafting.</summary>
public static partial class Scenes
{
	static GameObject CounterPrefab, ListItemPrefab, DeckItemPrefab;

	static void RegisterCollection()
	{
		CounterPrefab = EngineHost.Prefab("Counter");
		Label(CounterPrefab, "Count");
		Obj("Rarity", CounterPrefab);

		ListItemPrefab = EngineHost.Prefab("CardListItem");
		ListItemPrefab.AddComponent<UISprite>();
		CardListItem item = ListItemPrefab.AddComponent<CardListItem>();
		item.cardDetailPrefab = CardDetailPrefab;
		item.strategyDetailPrefab = StrategyDetailPrefab;
		Label(ListItemPrefab, "Name");
		Label(ListItemPrefab, "Count");
		Sprite(ListItemPrefab, "Ability");

		DeckItemPrefab = EngineHost.Prefab("DeckListItem");
		DeckItemPrefab.AddComponent<DeckListItem>().nameLabel = Label(DeckItemPrefab, "Name");

		// The scene entries are builders run on each load, so each visit makes a new browser,
		// while the row prefabs above are built once and shared.
		EngineHost.Scenes["DeckBuilder"] = () => BuildCollection(false);
		EngineHost.Scenes["Crafting"] = () => BuildCollection(true);
		// The tutorial goes under the browser's object, which is the main object, once the whole
		// crafting scene is built. Its focus object starts hidden.
		EngineHost.Scenes["Crafting Tutorial"] = () => {
			CollectionBrowser browser = BuildCollection(true);
			CraftingTutorialLoader tutorial = Add<CraftingTutorialLoader>(browser.gameObject, "Tutorial");
			tutorial.messageLabel = Label(tutorial.gameObject, "Message");
			tutorial.focusObject1 = Obj("Focus", tutorial.gameObject);
			tutorial.focusObject1.SetActive(false);
		};
	}

	/// <summary>The wallet with its gold and silver labels.</summary>
	static WalletUtils Wallet(GameObject main)
	{
		WalletUtils wallet = main.AddComponent<WalletUtils>();
		wallet.msgWindowPrefab = MsgWindowPrefab;
		wallet.loaderPrefab = LoaderPrefab;
		wallet.GoldCount = Label(main, "Gold");
		wallet.SilverCount = Label(main, "Silver");
		return wallet;
	}

	/// <summary>
	/// Every call passes ANY as the first item, so the value set here is always one of the list's
	/// items. The series list starts with ANY alone.
	/// </summary>
	static UIPopupList Filter(GameObject parent, string name, params string[] items)
	{
		UIPopupList list = Add<UIPopupList>(parent, name);
		list.items.AddRange(items);
		list.value = "ANY";
		return list;
	}

	/// <summary>
	/// The wallet made here is also handed to the deck card list, so the gold and silver labels and
	/// the list share one WalletUtils.
	/// </summary>
	static CollectionBrowser BuildCollection(bool crafting)
	{
		Persistent();
		GameObject main = MainObject();
		WalletUtils wallet = Wallet(main);

		CollectionBrowser browser = main.AddComponent<CollectionBrowser>();
		browser.allowCrafting = crafting;
		browser.cardGrid = Add<UIGrid>(main, "Collection");
		browser.cardPrefab = HandCardPrefab;
		browser.specialCardPrefab = SpecialCardPrefab;
		browser.strategyCardPrefab = StrategyCardPrefab;
		browser.cardCounterPrefab = CounterPrefab;
		browser.welcomePanel = Obj("Welcome Panel", main);
		browser.welcomePanel.SetActive(false);
		browser.welcome = Obj("Welcome", browser.welcomePanel);
		MenuButton(main, "Crafting Tutorial", "Crafting Tutorial", browser.welcome);
		browser.loaderPrefab = LoaderPrefab;
		browser.msgWindowPrefab = MsgWindowPrefab;
		browser.seriesRoot = Obj("Series", main);
		browser.seriesSelected = Label(browser.seriesRoot, "Selected");
		browser.seriesSelector = Filter(browser.seriesRoot, "Selector", "ANY");
		browser.typeSelected = Label(main, "Type Selected");
		browser.typeSelector = Filter(main, "Type", "ANY", "Battlecards", "Combos");
		browser.raritySelected = Label(main, "Rarity Selected");
		browser.raritySelector = Filter(main, "Rarity", "ANY", "Basic", "Rare", "Legendary");
		browser.nextButton = Obj("Next", main);
		browser.prevButton = Obj("Prev", main);
		browser.beginCraftingButton = MenuButton(main, "Begin Crafting", "Crafting").gameObject;
		browser.openPacksButton = Obj("Open Packs", main);
		// The open-packs button is made here, hidden, and later given to the pack opener as its
		// openButton, so both components hold the same object.
		browser.openPacksButton.SetActive(false);
		MenuButton(main, "Back", "MainMenu");

		DeckCardList list = Add<DeckCardList>(main, "Deck Card List");
		list.cardGrid = Add<UIGrid>(list.gameObject, "Cards");
		list.listItemPrefab = ListItemPrefab;
		list.collectionBrowser = browser;
		list.deckName = Add<UIInput>(list.gameObject, "Deck Name");
		list.msgWindowPrefab = MsgWindowPrefab;
		list.walletUtils = wallet;
		list.craftButton = Obj("Craft", list.gameObject);
		// The list is hidden only after all its fields are set. The browser reaches it through
		// cardList.
		list.gameObject.SetActive(false);
		browser.cardList = list;

		DeckList decks = Add<DeckList>(main, "Deck List");
		decks.deckGrid = Add<UIGrid>(decks.gameObject, "Decks");
		decks.deckItemPrefab = DeckItemPrefab;
		decks.collectionBrowser = browser;
		browser.deckList = decks;

		BoosterPackOpener packs = Add<BoosterPackOpener>(main, "Pack Menu");
		packs.openButton = browser.openPacksButton;
		packs.closePackOpenerButton = Obj("Close Packs", packs.gameObject);
		packs.closePackOpenerButton.SetActive(false);
		packs.packCountLabel = Label(packs.gameObject, "Pack Count");
		packs.msgWindowPrefab = MsgWindowPrefab;
		packs.packOpener = Obj("Pack Opener", packs.gameObject);
		packs.cardGrid = Add<UIGrid>(packs.packOpener, "Pack Cards");
		packs.packOpener.SetActive(false);
		packs.loaderPrefab = LoaderPrefab;
		packs.collectionBrowser = browser;
		packs.msgWindow = Obj("Tutorial Message", packs.gameObject);
		packs.focus = Obj("Focus", packs.gameObject);
		browser.packMenu = packs;

		if (crafting) {
			CraftingController controller = Add<CraftingController>(main, "Crafting");
			// Only the crafting build sets the list's selectedCardsLabel. In the DeckBuilder scene
			// it is not assigned here.
			controller.selectedCardsLabel = list.selectedCardsLabel = Label(controller.gameObject, "Selected");
			controller.softCurrencyLabel = Label(controller.gameObject, "Silver");
			controller.hardCurrencyLabel = Label(controller.gameObject, "Gold");
			controller.collectionBrowser = browser;
		}
		return browser;
	}

	/// <summary>The collection cards the page shows now.</summary>
	public static System.Collections.Generic.List<BrowsedCard> Page()
	{
		// Keeps only cards whose direct parent is named Collection, the grid BuildCollection adds
		// as cardGrid, so cards lying in other grids are left out.
		return Object.FindObjectsOfType<BrowsedCard>().Where(c => c.transform.parent.name == "Collection").ToList();
	}

	/// <summary>
	/// First throws InvalidOperationException when no browsed card has that id. With several, the
	/// one FindObjectsOfType lists first wins.
	/// </summary>
	public static BrowsedCard Browsed(string id) { return Object.FindObjectsOfType<BrowsedCard>().First(c => c.GetId() == id); }
}
