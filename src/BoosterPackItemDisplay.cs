/*
 * Store tile for booster packs that lets the player pick a quantity and buy that many for Gold
 * Coins. The quantity lives in the inherited count field; OnMore and OnLess change it and
 * UpdateCount refreshes the button and total-cost labels from it. OnClickBuy checks the wallet and
 * asks for confirmation before calling the inherited BuyInGold, except in tutorial mode where it
 * buys straight away. PurchaseSuccess then reports the result, either advancing the tutorial or
 * submitting a quest event and offering a jump to the collection.
 */
using PlayFab.ClientModels;
using PlayFab;
using PlayFab.Json;


using UnityEngine;
public class BoosterPackItemDisplay : ItemDisplay {
	public UILabel buyLabel;
	public GameObject promptWindowPrefab;
	public MenuHandler menuHandler;

	protected override void Start() {
		base.Start();
		
		menuHandler = mainRoot.GetComponent<MenuHandler>();
	}
	public void OnMore() {
		count += 1;
		UpdateCount();
	}
	/// <summary>
	/// Total cost is count times the unit Gold price, e.g. 3 packs at 100 Gold show "Buy 3" and
	/// 300.
	/// </summary>
	private void UpdateCount() {
		buyLabel.text = "Buy " + count;
		goldCostLabel.text = (count * storeItem.ItemPrice("GL")).ToString();
	}
	public void OnLess() {
		// Keeps the quantity at one or more, so a purchase never covers zero packs.
		if (count <= 1) return;
		count -= 1;
		UpdateCount();	
	}
	public void OnClickBuy() {

		// Tutorial mode skips both the wallet check and the confirmation prompt.
		if(GameManager.PLAY_MODE == GameMode.TUTORIAL) {
		BuyInGold();
		}

		else
		{
		// Compares the full cost of all packs, not one pack, with the player's Gold balance.
		if ((count * storeItem.ItemPrice("GL")) > GameManager.USERWALLET["GL"]) {
			Helper.ShowMessage(mainRoot, msgWindowPrefab, "Blimey! You don't have enough Gold Coins at the moment. Try crafting to earn more Gold Coins or purchase some below.");
		}
		else {
			Helper.ShowPrompt(mainRoot, promptWindowPrefab, "Are you sure you want to buy " + count + " booster pack(s) for " + (count * storeItem.ItemPrice("GL")) + " Gold Coins?",
				() => {
					BuyInGold();
				},
				() => {

				},
				"YES", "CANCEL");
			}
		}
	}


	protected override void PurchaseSuccess() {
		if(GameManager.PLAY_MODE == GameMode.TUTORIAL)
		{
			Helper.ShowMessage(mainRoot, msgWindowPrefab, "Congratulations! you've successfully bought " + count + " booster packs! You can open your booster packs in \"My Collection\"");
			// Tells the tutorial flow that this step is done so it can move on.
			EventManager.Instance.TriggerOnContinue();
		}
		else
		{
		// Outside the tutorial, the purchase count is passed on for quest tracking before the
		// result prompt is shown.
		mainRoot.GetComponent<QuestRewardDisplay>().SubmitBoughtBoosterPackEvent(count);
		Helper.ShowPrompt(mainRoot, promptWindowPrefab, "Congratulations! you've successfully bought " + count + " booster packs! You can open your booster packs in \"My Collection\"",
			() => {
				menuHandler.OnButton("Collection");
			},
			() => {

			},
			"Go To My Collection", "Continue Shopping");

		}
	}
}
