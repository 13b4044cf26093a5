/*
 * Store tile for a deck level, where buying gives a random deck of that level rather than a fixed
 * item. GetRandomDeck asks a cloud script for a deck and, in its callback, sets either
 * deckForPurchase or deckFetchFailed. DoBuyInSilver and DoProcessPay are coroutines that wait
 * frame by frame until one of those two fields is set. DoBuyInSilver then buys the fetched deck
 * with Silver, while DoProcessPay stores its ID in metaDetails. After a purchase succeeds,
 * SaveDeckFile reads where the deck's card list is stored and opens a browser showing the new
 * deck.
 */
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using PlayFab.SLModels;

public class DeckLevelItemDisplay : ItemDisplay {
	
	// screen to view the decks
	public GameObject deckBrowserPrefab;
	public GameObject cardPrefab;
	public GameObject specialCardPrefab;
	public GameObject strategyCardPrefab;
	/// <summary>
	/// Holds the deck returned by the cloud script; null while a fetch is still running.
	/// </summary>
	PurchasableCatalogItem deckForPurchase;
	/// <summary>
	/// Set when the fetch fails, so the waiting coroutines stop rather than wait for a deck that
	/// will not come.
	/// </summary>
	private bool deckFetchFailed;

	public override void BuyInSilver() {
		// The Silver price is checked to be present before it is cast and compared with the
		// player's Silver balance.
		if (GameManager.USERWALLET != null && (storeItem.ItemPrice("SL") is uint?) && GameManager.USERWALLET["SL"] >= (uint)storeItem.ItemPrice("SL")) {
			// Must run before the coroutine starts: it clears the last deck, so the wait cannot
			// end early on a deck left over from an earlier purchase.
			GetRandomDeck();
			StartCoroutine(DoBuyInSilver());
		}
		else {
			Helper.ShowMessage(mainRoot, msgWindowPrefab, "Blimey! You don't have enough Gold Coins at the moment. Try crafting to earn more Gold Coins or purchase some below.");
		}
	}

	private void GetRandomDeck() {
		// Both fields are reset so each fetch begins with no result and no failure.
		deckForPurchase = null;
		deckFetchFailed = false;

		Loading loader = Helper.GetLoadingAnimation(mainRoot, loaderPrefab);
		loader.StartLoading();

		Helper.Log("Getting a random deck");
		// The level sent to the cloud script comes from the store item, which must be a
		// DeckLevelStoreItem or the cast throws.
		ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest {FunctionName = "getRandomDeckLevel", FunctionParameter = new {deckLevel=((DeckLevelStoreItem)storeItem).level}};
		PlayFabClientAPI.ExecuteCloudScript(request, 
		response => {
			JsonObject jsonResult = (JsonObject)response.FunctionResult;
                    loader.StopLoading();
			if (!(bool)jsonResult["succeeded"]) {
				loader.StopLoading();
				deckFetchFailed = true;
				JsonObject error = (JsonObject)jsonResult["error"];
				Helper.ShowMessage(mainRoot, msgWindowPrefab, (string)error["message"]);
			}
			else {
				// The returned deck is serialised back to JSON and deserialised as a CatalogItem
				// so it can be wrapped for the normal purchase path.
				string deckJson = JsonWrapper.SerializeObject(jsonResult["deck"]);
				CatalogItem deckItem = JsonWrapper.DeserializeObject<CatalogItem>(deckJson);
				deckForPurchase = new PurchasableCatalogItem(deckItem);
			}
		},
		err => {
                    loader.StopLoading();
			deckFetchFailed = true;
			Helper.ShowPlayFabError(err, mainRoot, msgWindowPrefab);
		});

	}
	private IEnumerator DoBuyInSilver() {
		// Polls once per frame until the callback sets either the deck or the failure flag.
		while (!deckFetchFailed && deckForPurchase == null) {
			yield return null;
		}
		// On failure the callback has already shown an error, so nothing is bought.
		if (!deckFetchFailed) {
			BuyItemWith(deckForPurchase, "SL");
		}
	}

	protected override void PurchaseSuccess() {
		SaveDeckFile();
	}

	public override void ProcessPay() {
		Helper.Log("here");
		StartCoroutine( DoProcessPay());
	}

	private IEnumerator DoProcessPay() {
		GetRandomDeck();

		Helper.Log("with decks?");
		while (!deckFetchFailed && deckForPurchase == null) {
			yield return null;
		}
		if (!deckFetchFailed) {
			Helper.Log("purchasing: " + deckForPurchase.ItemName());
			// Only the fetched deck's ID is recorded here; nothing is bought in this method.
			metaDetails = deckForPurchase.ItemId();
		}
	}
	private void SaveDeckFile() {
		Helper.ShowMessage(mainRoot, msgWindowPrefab, "Congratulations! A new " + storeItem.ItemName() + " deck has been added to your account. Check out the cards before launching a game with it.");
		// The card list location is read from the "jsonFileLocation" key in the deck's CustomData
		// JSON.
		string jsonFile = (string)((JsonObject)JsonWrapper.DeserializeObject(deckForPurchase.Item.CustomData))["jsonFileLocation"];
		DeckDefinition deckDef = new DeckDefinition(deckForPurchase.ItemId(), deckForPurchase.ItemName(), deckForPurchase.ItemDescription(), deckForPurchase.ItemImageName(), jsonFile);
		GameObject itemBrowserObj = NGUITools.AddChild(mainRoot, deckBrowserPrefab);
		ItemBrowser itemBrowser = itemBrowserObj.GetComponent<ItemBrowser>();
		itemBrowser.ShowDeckBrowser(deckDef, cardPrefab, specialCardPrefab, strategyCardPrefab);
	}
}
