/*
 * Opens booster packs in the DeckBuilder scene for a PlayFabBackend account granted the named
 * packs, with the drop generator seeded so each run draws the same cards. OpenCollection sets up
 * the account, the preference and the seed before loading the scene. It then keeps the
 * BoosterPackOpener that the tests drive.
 */
using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

public class PackOpeningTests : GameTest
{
	PlayFabAccount account;
	BoosterPackOpener opener;

	void OpenCollection(params string[] packs)
	{
		account = SignIn(Account());
		foreach (string pack in packs) PlayFabBackend.Grant(account, pack);
		// Set before the scene loads, so the DeckBuilder reads the starter bundle preference as
		// already claimed.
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

		// One open spends one pack and yields three cards, so of the two granted packs the reward
		// pack is still in the inventory.
		Assert.Equal(3, account.Inventory.Count(i => i.ItemClass == "Card"));
		Assert.Single(account.Inventory, i => i.ItemClass == "RewardBoosterPack");
		Assert.Equal("A new pack!", opener.packCountLabel.text);
		var revealed = opener.cardGrid.GetComponentsInChildren<BrowsedCard>();
		// The revealed cards must match the distinct card ids received, compared in sorted order.
		Assert.Equal(account.Inventory.Where(i => i.ItemClass == "Card").Select(i => i.ItemId).Distinct().OrderBy(i => i), revealed.Select(c => c.GetId()).OrderBy(i => i));
		Assert.True(revealed[0].transform.Find("Counter/Rarity").gameObject.activeSelf);

		opener.OnClosePackOpener();
		Frames(0.5f);
		Assert.Empty(opener.cardGrid.GetComponentsInChildren<BrowsedCard>(true));
		Assert.Equal(revealed.Length, Scenes.Page().Count);
	}

	[Theory]
	[InlineData("held at start")]
	[InlineData("added after start")]
	[InlineData("held at start, with no count of uses")]
	public void ThePackButtonFollowsThePacksLeft(string secondPack)
	{
		// The third case clears the catalog's usage count for booster_pack before the account is
		// set up.
		if (secondPack.EndsWith("no count of uses")) PlayFabBackend.CatalogItem("booster_pack").UsageCount = null;
		OpenCollection(secondPack == "added after start" ? new[] { "booster_pack" } : new[] { "booster_pack", "booster_pack" });
		if (secondPack == "added after start") {
			PlayFabBackend.Grant(account, "booster_pack");
			opener.AddBoosterPackCount(1);
		}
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
		// Two opens at three cards each give six cards, and after them the button is hidden.
		Assert.Equal(6, account.Inventory.Count(i => i.ItemClass == "Card"));
		Assert.False(opener.openButton.activeSelf);
		Assert.False(opener.ButtonVisible);
		Assert.Null(Find<Loading>());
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
