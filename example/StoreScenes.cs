/*
 * Builds the Store scene. It makes one display prefab for each kind of item, each carrying the
 * shared gold cost label, highlight and window prefabs, and then a Main whose StoreLoader holds
 * four selectors. Each selector is given one of those prefabs as its item prefab and a table to
 * lay items out in. Item and Confirm let a caller find a display by its store item id and accept
 * the open prompt.
 */
using System.Linq;
using UnityEngine;

/// <summary>The Store scene: the catalog loader and a selector with its item display for each kind of item.</summary>
public static partial class Scenes
{
	/// <summary>
	/// This is the wiring every display prefab shares; the callers then add the labels and prefabs
	/// of each kind.
	/// </summary>
	static T Display<T>(string name) where T : ItemDisplay
	{
		GameObject prefab = EngineHost.Prefab(name);
		T display = prefab.AddComponent<T>();
		display.goldCostLabel = Label(prefab, "Gold Cost");
		display.msgWindowPrefab = MsgWindowPrefab;
		display.loaderPrefab = LoaderPrefab;
		display.highlightSprite = Sprite(prefab, "Highlight");
		return display;
	}

	static T Selector<T>(GameObject main, string name, GameObject itemPrefab) where T : ItemSelector
	{
		T selector = Add<T>(main, name);
		selector.itemDisplayPrefab = itemPrefab;
		selector.itemGrid = Add<UITable>(selector.gameObject, "Items");
		return selector;
	}

	static void BuildStore()
	{
		Persistent();
		// A single item browser prefab is shared by the deck display and the deck level display.
		GameObject browser = Browser(EngineHost.Prefab("Item Browser")).gameObject;

		BoosterPackItemDisplay pack = Display<BoosterPackItemDisplay>("Booster Pack Item");
		pack.buyLabel = Label(pack.gameObject, "Buy");
		pack.promptWindowPrefab = PromptPrefab;
		DeckItemDisplay deck = Display<DeckItemDisplay>("Deck Item");
		deck.itemBrowserPrefab = browser;
		deck.cardPrefab = HandCardPrefab;
		deck.specialCardPrefab = SpecialCardPrefab;
		deck.strategyCardPrefab = StrategyCardPrefab;
		DeckLevelItemDisplay level = Display<DeckLevelItemDisplay>("Deck Level Item");
		level.deckBrowserPrefab = browser;
		level.cardPrefab = HandCardPrefab;
		level.specialCardPrefab = SpecialCardPrefab;
		level.strategyCardPrefab = StrategyCardPrefab;
		GoldItemDisplay gold = Display<GoldItemDisplay>("Gold Item");
		gold.costLabel = Label(gold.gameObject, "Cost");
		gold.coinsLabel = Label(gold.gameObject, "Coins");
		gold.promptWindowPrefab = PromptPrefab;

		GameObject main = MainObject();
		MenuButton(main, "Back", "MainMenu");
		QuestRewardDisplay quest = main.AddComponent<QuestRewardDisplay>();
		quest.rewardLabel = Label(main, "Reward");
		quest.msgWindowPrefab = MsgWindowPrefab;
		Wallet(main);
		StoreLoader loader = main.AddComponent<StoreLoader>();
		loader.msgWindowPrefab = MsgWindowPrefab;
		// Booster packs and gold use the plain ItemSelector, while decks and deck levels use their
		// own selector types.
		loader.boosterPackSelector = Selector<ItemSelector>(main, "Booster Packs", pack.gameObject);
		loader.deckSelector = Selector<DeckItemSelector>(main, "Decks", deck.gameObject);
		loader.deckLevelSelector = Selector<DeckLevelItemSelector>(main, "Deck Levels", level.gameObject);
		loader.goldSelector = Selector<ItemSelector>(main, "Gold", gold.gameObject);
	}

	public static T Item<T>(string itemId) where T : ItemDisplay
	{
		// First throws InvalidOperationException when no display of type T has that item id.
		return Object.FindObjectsOfType<T>().First(d => d.storeItem.ItemId() == itemId);
	}

	/// <summary>The OK of the open prompt window, as the player's tap would give.</summary>
	public static void Confirm() { Object.FindObjectsOfType<PromptWindow>().Last().Ok(); }
}
