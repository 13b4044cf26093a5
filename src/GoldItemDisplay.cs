/*
 * Store tile for buying Gold Coins with real money through in-app purchase. Start looks up the
 * main root and menu handler, then fills the localized price and coin amount labels. OnClickBuy
 * records the product and its coin value with IAPManager and asks for confirmation before calling
 * PerformGoldPurchase. PurchaseSuccess reports the new Gold balance and offers a move to the
 * collection.
 */
using PlayFab.ClientModels;
using PlayFab;
using PlayFab.Json;


using UnityEngine;
public class GoldItemDisplay : ItemDisplay {
	public UILabel costLabel;
	public UILabel coinsLabel;
	public GameObject promptWindowPrefab;
	public MenuHandler menuHandler;
	public int goldValue;
	public float goldPrice;

	private string itemToPurchase;

	protected override void Start() {
		// Does not call base.Start, so mainRoot is found by the object name "Main" here instead.
		mainRoot = GameObject.Find("Main");
		menuHandler = mainRoot.GetComponent<MenuHandler>();
		// The coin amount is parsed from the item's value string; a non-numeric value throws.
		goldValue = int.Parse(storeItem.ItemValue());
		// The price label shows the store's localized price for the product ID, not a catalog
		// currency price.
		costLabel.text = IAPManager.Instance.GetLocalizedCurrency(storeItem.ProductID());
		Helper.Log("Gold item cost........" + costLabel.text);
		coinsLabel.text = "Buy: " + storeItem.ItemValue();
	}

	public void OnClickBuy() {
		itemToPurchase = storeItem.ProductID();
		goldValue = int.Parse(storeItem.ItemValue());
		// The coin value is handed to IAPManager before the prompt, so it is already set when the
		// purchase runs.
		IAPManager.Instance.SetItemValue(goldValue);
			Helper.ShowPrompt(mainRoot, promptWindowPrefab, "Are you sure you want to buy " + goldValue + " Gold Coins for " + costLabel.text + "?",
				() => {
					PerformGoldPurchase(itemToPurchase);
				},
				() => {

				},
				"YES", "CANCEL");
		
	}

	void PlayfabLinkResponse()
	{
		Helper.ShowPrompt(mainRoot, promptWindowPrefab, "Are you sure you want to buy " + goldValue + " Gold Coins for " + costLabel.text + "?",
				() => {
					PerformGoldPurchase(itemToPurchase);
				},
				() => {

				},
				"YES", "CANCEL");

	}



	protected override void PurchaseSuccess() {
		// The balance shown is whatever GameManager.USERWALLET holds for Gold at this moment.
		Helper.ShowPrompt(mainRoot, promptWindowPrefab, "Congratulations! you've successfully bought " + goldValue + " Gold Coins! You now have "+ GameManager.USERWALLET["GL"]+ " Gold Coins in your wallet to buy booster packs.",
			() => {
				menuHandler.OnButton("Collection");
			},
			() => {

			},
			"Go To My Collection", "Continue Shopping");

	}
}
