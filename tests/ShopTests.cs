/*
 * Exercises the Store scene and the wallet against a PlayFabBackend account whose silver (SL) and
 * gold (GL) balances each test sets. OpenStore waits until item displays exist and
 * GameManager.USERWALLET is loaded, plus one more frame, before any purchase. Tests compare up to
 * three copies of a balance: the account's server currency, the cached USERWALLET and the
 * WalletUtils label. Some purchases go straight through BuyInSilver, and others pass a prompt that
 * Scenes.Confirm accepts.
 */
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.SLModels;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
	PlayFabAccount account;

	void OpenStore(int silver, int gold = 0)
	{
		account = SignIn(Account());
		account.Currency["SL"] = silver;
		account.Currency["GL"] = gold;
		Application.LoadLevel("Store");
		Until(() => Object.FindObjectsOfType<ItemDisplay>().Length > 0 && GameManager.USERWALLET != null);
		EngineHost.RunFrame();
	}

	[Fact]
	public void ADeckIsBoughtWithSilverAndOpensInTheBrowser()
	{
		OpenStore(500);
		DeckItemDisplay deck = Scenes.Item<DeckItemDisplay>("deck_water");
		Scenes.Click(deck.gameObject);
		Assert.True(deck.highlightSprite.gameObject.activeSelf);

		deck.BuyInSilver();
		Frames(0.5f);

		Assert.Contains(account.Inventory, i => i.ItemId == "deck_water");
		// From 500 silver the water deck leaves 200, so it costs 300.
		Assert.Equal(200, account.Currency["SL"]);
		Assert.Equal(200, GameManager.USERWALLET["SL"]);
		Assert.Equal("200", Find<WalletUtils>().SilverCount.text);
		Assert.Contains("Congratulations! The Water and Air deck has been added to your account. Check out the cards before launching a game with it.", Messages());
		Assert.Equal("Water and Air", Find<ItemBrowser>().titleLabel.text);
	}

	[Fact]
	public void OneItemStaysHighlightedAndADoubleClickBrowsesTheDeck()
	{
		OpenStore(0);
		DeckItemDisplay fire = Scenes.Item<DeckItemDisplay>("deck_fire"), water = Scenes.Item<DeckItemDisplay>("deck_water");
		Scenes.Click(fire.gameObject);
		Scenes.Click(water.gameObject);

		Assert.False(fire.highlightSprite.gameObject.activeSelf);
		Assert.True(water.highlightSprite.gameObject.activeSelf);
		fire.gameObject.SendMessage("OnDoubleClick");
		// The double-clicked fire deck opens with 16 cards even though water holds the highlight.
		Assert.Equal(16, Find<ItemBrowser>().cardGrid.GetComponentsInChildren<PlayerCard>().Length);
	}

	[Fact]
	public void ADeckLevelBuysARandomDeckOfThatLevel()
	{
		OpenStore(400);
		// Level 2 yields deck_water here and costs 300 of the 400 silver.
		DeckLevelItemDisplay level = Object.FindObjectsOfType<DeckLevelItemDisplay>().First(d => ((DeckLevelStoreItem)d.storeItem).level == 2);

		level.BuyInSilver();
		Frames(1f);

		Assert.Contains(account.Inventory, i => i.ItemId == "deck_water");
		Assert.Equal(100, GameManager.USERWALLET["SL"]);
		Assert.Equal("Water and Air", Find<ItemBrowser>().titleLabel.text);
	}

	[Fact]
	public void WithTooLittleSilverTheDeckLevelShowsTheMessage()
	{
		OpenStore(100);

		Object.FindObjectsOfType<DeckLevelItemDisplay>().First().BuyInSilver();
		Frames(0.5f);

		Assert.Contains("Blimey! You don't have enough Gold Coins at the moment. Try crafting to earn more Gold Coins or purchase some below.", Messages());
		Assert.DoesNotContain(account.Inventory, i => i.ItemClass == "Deck");
	}

	[Fact]
	public void GoldIsBoughtThroughTheAppStoreOnlyWhenPaid()
	{
		OpenStore(0, 5);
		GoldItemDisplay gold = Scenes.Item<GoldItemDisplay>("gold_100");
		// Without an approved payment, the first buy reports failure and gold stays at 5. After
		// ApproveNextPurchase the 100 coins arrive, giving 105.
		Assert.Equal("$0.99", gold.costLabel.text);
		Assert.Equal("Buy: 100", gold.coinsLabel.text);

		gold.OnClickBuy();
		Scenes.Confirm();
		Frames(0.5f);
		Assert.Contains("The purchase did not go through: The payment was not completed.", Messages());
		Assert.Equal(5, account.Currency["GL"]);

		Billing.AppStore.ApproveNextPurchase();
		gold.OnClickBuy();
		Scenes.Confirm();
		Frames(0.5f);

		Assert.Equal(105, account.Currency["GL"]);
		Assert.Contains(Scenes.Screen(), l => l.StartsWith("prompt: Congratulations! you've successfully bought 100 Gold Coins! You now have 105 Gold Coins"));
	}

	[Fact]
	public void ItemPriceGivesThePriceInTheCurrencyOrNone()
	{
		PurchasableCatalogItem pack = new PurchasableCatalogItem(PlayFabBackend.CatalogItem("booster_pack"));

		// The booster pack is priced only in gold, at 10, and gold_100 has no gold price.
		// ItemPrice gives null for a currency with no price.
		Assert.Equal(10u, pack.ItemPrice("GL"));
		Assert.Null(pack.ItemPrice("SL"));
		Assert.Null(new PurchasableCatalogItem(PlayFabBackend.CatalogItem("gold_100")).ItemPrice("GL"));
	}

	[Fact]
	public void TheWalletFollowsEachCurrencyCall()
	{
		account = SignIn(Account());
		account.Currency["SL"] = 100;
		WalletUtils wallet = new GameObject("Main").AddComponent<WalletUtils>();
		Frames(0.5f);
		// With the cache cleared, each call must rebuild it from the server: 100+30 = 130, then
		// 130-50 = 80 silver and 0+7 = 7 gold.
		GameManager.USERWALLET = null;

		wallet.AddSilver(30);
		Frames(0.5f);
		Assert.Equal(130, GameManager.USERWALLET["SL"]);
		wallet.DeductSilver(50);
		wallet.AddGold(7);
		Frames(0.5f);

		Assert.Equal(new[] { 80, 7 }, new[] { GameManager.USERWALLET["SL"], GameManager.USERWALLET["GL"] });
		Assert.Equal(new[] { 80, 7 }, new[] { account.Currency["SL"], account.Currency["GL"] });
	}

	[Fact]
	public void TheStoreListsWhatTheCatalogSells()
	{
		OpenStore(0);

		// The store lists one booster pack, two decks, two deck levels and two gold offers, with
		// gold prices of 10 and 300.
		Assert.Equal(new[] { "booster_pack" }, Find<ItemSelector>().transform.parent.Find("Booster Packs/Items").GetComponentsInChildren<ItemDisplay>().Select(d => d.storeItem.ItemId()));
		Assert.Equal(new[] { "deck_fire", "deck_water" }, Object.FindObjectsOfType<DeckItemDisplay>().Where(d => !(d is DeckLevelItemDisplay)).Select(d => d.storeItem.ItemId()).OrderBy(i => i));
		Assert.Equal(new[] { 1, 2 }, Object.FindObjectsOfType<DeckLevelItemDisplay>().Select(d => ((PlayFab.SLModels.DeckLevelStoreItem)d.storeItem).level).OrderBy(l => l));
		Assert.Equal(2, Object.FindObjectsOfType<GoldItemDisplay>().Length);
		Assert.Equal(new[] { "10", "300" }, new[] { Scenes.Item<BoosterPackItemDisplay>("booster_pack").goldCostLabel.text, Scenes.Item<DeckItemDisplay>("deck_water").goldCostLabel.text });
	}

	[Fact]
	public void BoosterPacksAreBoughtWithGold()
	{
		OpenStore(0, 50);
		BoosterPackItemDisplay pack = Scenes.Item<BoosterPackItemDisplay>("booster_pack");
		// From one pack, more, more, less, more gives 2, 3, 2 and then 3. Three packs at 10 gold
		// cost 30, taking 50 down to 20.
		pack.OnMore();
		pack.OnMore();
		pack.OnLess();
		pack.OnMore();
		Assert.Equal("30", pack.goldCostLabel.text);
		Assert.Equal("Buy 3", pack.buyLabel.text);

		pack.OnClickBuy();
		Assert.StartsWith("prompt: Are you sure you want to buy 3 booster pack(s) for 30 Gold Coins?", Scenes.Screen().Last());
		Scenes.Confirm();
		Frames(1f);

		Assert.Equal(3, account.Inventory.Count(i => i.ItemClass == "BoosterPack"));
		Assert.Equal(20, account.Currency["GL"]);
		Assert.Equal(20, GameManager.USERWALLET["GL"]);
		// The purchase also records 3 under the boughtBoosterPack quest event.
		Assert.Equal(3, account.QuestEvents["boughtBoosterPack"]);
		Assert.Contains(Scenes.Screen(), l => l.StartsWith("prompt: Congratulations! you've successfully bought 3 booster packs!"));
	}

	[Fact]
	public void WithTooLittleGoldThePurchaseIsRefused()
	{
		OpenStore(0, 15);
		BoosterPackItemDisplay pack = Scenes.Item<BoosterPackItemDisplay>("booster_pack");
		// Two packs cost 20, more than the 15 in the wallet, so the buy is refused before any
		// prompt opens.
		pack.OnMore();

		pack.OnClickBuy();

		Assert.Contains("Blimey! You don't have enough Gold Coins at the moment. Try crafting to earn more Gold Coins or purchase some below.", Messages());
		Assert.Empty(Object.FindObjectsOfType<PromptWindow>());

		// The server balance drops to 5 while the cached wallet still holds 15. One pack at 10
		// then passes the local check and the prompt, and the server refuses it with
		// InsufficientFunds, leaving the wallet at 15.
		account.Currency["GL"] = 5;
		pack.OnLess();
		pack.OnClickBuy();
		Scenes.Confirm();
		Frames(1f);
		Assert.Contains(Messages(), m => m.Contains("InsufficientFunds"));
		Assert.Empty(account.Inventory.Where(i => i.ItemClass == "BoosterPack"));
		Assert.Equal(15, GameManager.USERWALLET["GL"]);
	}
}
