/*
 * Signs in an account that owns four imps and three sprites and has a saved deck using two imps,
 * then opens crafting either through the deck builder or in the crafting tutorial scene. The tests
 * check that crafting the selected cards changes the inventory, the wallet and the UI, that
 * crafting needs enough selected cards, and that the tutorial steps advance to the store.
 */
using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

public class CraftingTests : GameTest
{
	PlayFabAccount account;
	DeckCardList list;

	void OpenCrafting(string scene = "Crafting")
	{
		account = SignIn(Account());
		Grant(account, "fire_imp", 4);
		Grant(account, "water_sprite", 3);
		// The saved deck uses two imps, so only two of the four are offered for crafting, as the
		// count of 2 below shows.
		account.ReadOnlyData["decks"] = "[{\"id\":\"d1\",\"name\":\"Mine\",\"cards\":[{\"card\":\"fire_imp\",\"count\":2}]}]";
		Helper.SetPreference(GameManager.PREFKEY_CLAIMED_STARTER_BUNDLE, 1);
		// Plain crafting is reached by loading DeckBuilder and tapping Begin Crafting, while any
		// other scene name is loaded directly.
		Application.LoadLevel(scene == "Crafting" ? "DeckBuilder" : scene);
		EngineHost.RunFrame();
		if (scene == "Crafting") {
			Until(() => Find<Loading>() == null);
			Scenes.Tap(GameObject.Find("Begin Crafting"));
			EngineHost.RunFrame();
		}
		Until(() => Find<Loading>() == null && Scenes.Page().Count > 0);
		list = Find<CollectionBrowser>().cardList;
	}

	static string Count(BrowsedCard card) { return card.transform.Find("Counter/Count").GetComponent<UILabel>().text; }

	[Fact]
	public void CraftingTurnsSelectedCardsIntoCoins()
	{
		OpenCrafting();
		CraftingController controller = Find<CraftingController>();
		Assert.Equal("Silver Coins:10", controller.softCurrencyLabel.text);
		Assert.Equal("Gold Coins:1", controller.hardCurrencyLabel.text);
		Assert.Equal("2", Count(Scenes.Browsed("fire_imp")));

		// Five cards are selected, two imps and three sprites; after crafting, the two imps kept
		// for the deck remain and no sprites are left.
		foreach (string id in new[] { "fire_imp", "fire_imp", "water_sprite", "water_sprite", "water_sprite" })
			Scenes.Click(Scenes.Browsed(id).gameObject);
		Assert.Equal("Selected Cards:5", controller.selectedCardsLabel.text);
		list.Craft();
		Frames(1f);

		Assert.Equal(2, account.Inventory.Count(i => i.ItemId == "fire_imp"));
		Assert.Empty(account.Inventory.Where(i => i.ItemId == "water_sprite"));
		Assert.Equal(new[] { 10, 1 }, new[] { account.Currency["SL"], account.Currency["GL"] });
		Assert.Equal(new[] { 10, 1 }, new[] { GameManager.USERWALLET["SL"], GameManager.USERWALLET["GL"] });
		Assert.Equal("Selected Cards:0", controller.selectedCardsLabel.text);
		Assert.False(list.craftButton.activeSelf);
		Assert.DoesNotContain(Scenes.Page(), c => c.GetId() == "fire_imp" || c.GetId() == "water_sprite");
	}

	[Fact]
	public void CraftingNeedsEnoughSelectedCards()
	{
		OpenCrafting();
		// Four selected cards keep the craft button hidden and Craft changes nothing, and a fifth
		// card shows the button.
		foreach (string id in new[] { "fire_imp", "water_sprite", "water_sprite", "water_sprite" })
			Scenes.Click(Scenes.Browsed(id).gameObject);
		Assert.False(list.craftButton.activeSelf);
		list.Craft();
		Frames(0.5f);
		Assert.Equal(4, account.Inventory.Count(i => i.ItemId == "fire_imp"));

		Scenes.Click(Scenes.Browsed("fire_imp").gameObject);

		Assert.True(list.craftButton.activeSelf);
	}

	[Fact]
	public void TheCraftingTutorialWalksItsStepsToTheStore()
	{
		// The mode is set to REALTIME first so that the test can see the tutorial switch it to
		// TUTORIAL and back to REALTIME on reaching the store.
		GameManager.PLAY_MODE = GameMode.REALTIME;
		OpenCrafting("Crafting Tutorial");
		CraftingTutorialLoader tutorial = Find<CraftingTutorialLoader>();
		Assert.Equal(GameMode.TUTORIAL, GameManager.PLAY_MODE);
		Assert.Equal("Crafting turns cards you do not need into coins.", tutorial.messageLabel.text);

		// Six continue events bring the tutorial to index 6, where the first focus object shows,
		// and the next continue hides it.
		for (int i = 0; i < 6; i++) EventManager.Instance.TriggerOnContinue();
		Assert.Equal(6, tutorial.index);
		Assert.True(tutorial.focusObject1.activeSelf);
		tutorial.OnContinue();
		Assert.False(tutorial.focusObject1.activeSelf);
		Assert.Equal("Your coins are in your wallet. Spend them in the Store.", tutorial.messageLabel.text);

		tutorial.OnContinue();
		tutorial.OnContinue();
		EngineHost.RunFrame();

		Assert.Equal("Store", EngineHost.ActiveScene);
		Assert.Equal(GameMode.REALTIME, GameManager.PLAY_MODE);
	}

	[Fact]
	public void RemovingASelectedCardContinuesTheTutorial()
	{
		OpenCrafting("Crafting Tutorial");
		CraftingTutorialLoader tutorial = Find<CraftingTutorialLoader>();
		Scenes.Click(Scenes.Browsed("water_sprite").gameObject);

		// Removing the selected sprite from the list moves the tutorial to step 1.
		list.transform.Find("Cards/water_sprite").SendMessage("OnClick");
		Frames(0.5f);

		Assert.Equal(1, tutorial.index);
		Assert.Equal("Only copies that are not in one of your decks can be crafted.", tutorial.messageLabel.text);
	}
}
