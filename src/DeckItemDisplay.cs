/*
 * Store tile for a fixed deck: a double-click opens a browser listing the deck's cards, and a
 * successful purchase shows a message and then opens that same browser.
 */
using PlayFab.ClientModels;
using PlayFab;
using UnityEngine;
using PlayFab.SLModels;

public class DeckItemDisplay : ItemDisplay {
	// screen to view the decks
	public GameObject itemBrowserPrefab;
	public GameObject cardPrefab;
	public GameObject specialCardPrefab;
	public GameObject strategyCardPrefab;
	
	protected override void OnDoubleClick() {
		Helper.Log("on double click: " + name);
		// The deck's card list comes from the "jsonFile" key of the store item's keys; a missing
		// key throws here.
		DeckDefinition deckDef = new DeckDefinition(storeItem.ItemId(), storeItem.ItemName(), storeItem.ItemDescription(), storeItem.ItemImageName(), storeItem.ItemKeys()["jsonFile"]);
		GameObject itemBrowserObj = NGUITools.AddChild(mainRoot, itemBrowserPrefab);
		ItemBrowser itemBrowser = itemBrowserObj.GetComponent<ItemBrowser>();
		itemBrowser.ShowDeckBrowser(deckDef, cardPrefab, specialCardPrefab, strategyCardPrefab);
	}

	protected override void PurchaseSuccess() {
		Helper.ShowMessage(mainRoot, msgWindowPrefab, "Congratulations! The " + storeItem.ItemName() + " deck has been added to your account. Check out the cards before launching a game with it.");
		// Reuses the double-click path so that, right after buying, the new deck's cards are
		// shown.
		OnDoubleClick();
	}
}
