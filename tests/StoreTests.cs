using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

public class StoreTests : GameTest
{
	PlayFabAccount account;

	void OpenStore(int gold)
	{
		account = SignIn(Account());
		account.Currency["GL"] = gold;
		Application.LoadLevel("Store");
		Until(() => Object.FindObjectsOfType<ItemDisplay>().Length > 0 && GameManager.USERWALLET != null);
		EngineHost.RunFrame();
	}

	[Fact]
	public void TheStoreListsWhatTheCatalogSells()
	{
		OpenStore(0);

		Assert.Equal(new[] { "booster_pack" }, Find<ItemSelector>().transform.parent.Find("Booster Packs/Items").GetComponentsInChildren<ItemDisplay>().Select(d => d.storeItem.ItemId()));
		Assert.Equal(new[] { "deck_fire", "deck_water" }, Object.FindObjectsOfType<DeckItemDisplay>().Where(d => !(d is DeckLevelItemDisplay)).Select(d => d.storeItem.ItemId()).OrderBy(i => i));
		Assert.Equal(new[] { 1, 2 }, Object.FindObjectsOfType<DeckLevelItemDisplay>().Select(d => ((PlayFab.SLModels.DeckLevelStoreItem)d.storeItem).level).OrderBy(l => l));
		Assert.Equal(2, Object.FindObjectsOfType<GoldItemDisplay>().Length);
		Assert.Equal(new[] { "10", "300" }, new[] { Scenes.Item<BoosterPackItemDisplay>("booster_pack").goldCostLabel.text, Scenes.Item<DeckItemDisplay>("deck_water").goldCostLabel.text });
	}

	[Fact]
	public void BoosterPacksAreBoughtWithGold()
	{
		OpenStore(50);
		BoosterPackItemDisplay pack = Scenes.Item<BoosterPackItemDisplay>("booster_pack");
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
		Assert.Equal(3, account.QuestEvents["boughtBoosterPack"]);
		Assert.Contains(Scenes.Screen(), l => l.StartsWith("prompt: Congratulations! you've successfully bought 3 booster packs!"));
	}

	[Fact]
	public void WithTooLittleGoldThePurchaseIsRefused()
	{
		OpenStore(15);
		BoosterPackItemDisplay pack = Scenes.Item<BoosterPackItemDisplay>("booster_pack");
		pack.OnMore();

		pack.OnClickBuy();

		Assert.Contains("Blimey! You don't have enough Gold Coins at the moment. Try crafting to earn more Gold Coins or purchase some below.", Messages());
		Assert.Empty(Object.FindObjectsOfType<PromptWindow>());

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

public class PackOpeningTests : GameTest
{
	PlayFabAccount account;
	BoosterPackOpener opener;

	void OpenCollection(params string[] packs)
	{
		account = SignIn(Account());
		foreach (string pack in packs) PlayFabBackend.Grant(account, pack);
		Helper.SetPreference(GameManager.PREFKEY_CLAIMED_STARTER_BUNDLE, 1);
		PlayFabBackend.Drops = new System.Random(3);
		Application.LoadLevel("DeckBuilder");
		EngineHost.RunFrames(3);
		opener = Find<BoosterPackOpener>();
	}

	[Fact]
	public void AnOpenedPackRevealsItsCardsAndAddsThemToTheCollection()
	{
		OpenCollection("booster_pack", "reward_booster_pack");
		Assert.Equal("2 new packs!", opener.packCountLabel.text);

		opener.OnOpenPacks();
		Until(() => opener.closePackOpenerButton.activeSelf);

		Assert.Equal(3, account.Inventory.Count(i => i.ItemClass == "Card"));
		Assert.Single(account.Inventory, i => i.ItemClass == "RewardBoosterPack");
		Assert.Equal("A new pack!", opener.packCountLabel.text);
		var revealed = opener.cardGrid.GetComponentsInChildren<BrowsedCard>();
		Assert.Equal(account.Inventory.Where(i => i.ItemClass == "Card").Select(i => i.ItemId).Distinct().OrderBy(i => i), revealed.Select(c => c.GetId()).OrderBy(i => i));
		Assert.True(revealed[0].transform.Find("Counter/Rarity").gameObject.activeSelf);

		opener.OnClosePackOpener();
		Frames(0.5f);
		Assert.Empty(opener.cardGrid.GetComponentsInChildren<BrowsedCard>(true));
		Assert.Equal(revealed.Length, Scenes.Page().Count);
	}

	[Fact]
	public void ThePackButtonFollowsThePacksLeft()
	{
		OpenCollection("booster_pack", "booster_pack");
		Assert.Equal("2 new packs!", opener.packCountLabel.text);

		opener.OnOpenPacks();
		Until(() => opener.closePackOpenerButton.activeSelf);
		opener.OnClosePackOpener();
		Frames(0.5f);
		Assert.True(opener.openButton.activeSelf);
		Assert.Equal("A new pack!", opener.packCountLabel.text);
		opener.OnOpenPacks();
		Frames(3f);

		Assert.Empty(Messages());
		Assert.Equal(6, account.Inventory.Count(i => i.ItemClass == "Card"));
		Assert.False(opener.openButton.activeSelf);
		Assert.False(opener.ButtonVisible);
	}

	[Fact]
	public void WithoutPacksTheButtonStaysHidden()
	{
		OpenCollection();
		EngineHost.RunFrame();

		Assert.False(opener.ButtonVisible);
		Assert.Empty(account.Inventory);
	}
}
