/*
 * Every purchase goes through Buy, which checks that the item has a price in the chosen currency
 * and then chains backend purchases one after another. Each success takes that price off the
 * loaded wallet and starts the next purchase. PurchaseSuccess runs only after the last one, so
 * subclasses override that single hook. Real-money gold takes a separate path through IAPManager
 * but ends in the same hook.
 */
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.SLModels;
using UnityEngine;

/// <summary>
/// Base of the store's item displays: shows the item's price (gold, or silver for items sold for
/// silver), buys the item through the backend in a currency, keeps the wallet in step, and calls
/// PurchaseSuccess after a purchase that went through.
/// </summary>
public class ItemDisplay : MonoBehaviour
{
    public PurchasableCatalogItem storeItem;
    public int count = 1;
    public UILabel goldCostLabel;
    public GameObject msgWindowPrefab;
    public GameObject loaderPrefab;
    public UISprite highlightSprite;
    public string metaDetails;
    protected GameObject mainRoot;

    protected virtual void Start()
    {
        mainRoot = GameObject.Find("Main");
        // Gold wins when both prices exist; with neither price the null nullable prints as an
        // empty label.
        goldCostLabel.text = (storeItem.ItemPrice("GL") ?? storeItem.ItemPrice("SL")).ToString();
    }

    protected virtual void OnDoubleClick() { }

    protected virtual void PurchaseSuccess() { }

    public virtual void BuyInSilver()
    {
        BuyItemWith(storeItem, "SL");
    }

    public void BuyInGold()
    {
        Buy(storeItem, "GL", count);
    }

    public virtual void ProcessPay() { }

    public void BuyItemWith(PurchasableCatalogItem item, string currency)
    {
        Buy(item, currency, 1);
    }

    /// <summary>
    /// With times 3, purchase one succeeds and calls Buy with 2, then 1, and only that last success
    /// calls PurchaseSuccess. If the second purchase fails, the first stays bought, the error is
    /// shown, and PurchaseSuccess never runs.
    /// </summary>
    private void Buy(PurchasableCatalogItem item, string currency, int times)
    {
        uint? price = item.ItemPrice(currency);
        if (price == null)
        {
            Helper.ShowMessage(mainRoot, msgWindowPrefab, item.ItemName() + " is not sold for " + currency + ".");
            return;
        }

        var request = new PurchaseItemRequest { ItemId = item.ItemId(), VirtualCurrency = currency, Price = (int)price };
        PlayFabClientAPI.PurchaseItem(request, (result) =>
        {
            // The wallet is charged locally once per completed purchase, and only if it has been
            // loaded.
            if (GameManager.USERWALLET != null) { GameManager.USERWALLET[currency] -= (int)price; }
            if (times > 1)
            {
                Buy(item, currency, times - 1);
            }
            else
            {
                PurchaseSuccess();
            }
        }, (err) =>
        {
            Helper.ShowPlayFabError(err, mainRoot, msgWindowPrefab);
        });
    }

    public void PerformGoldPurchase(string productId)
    {
        IAPManager.Instance.BuyGold(productId, PurchaseSuccess, (reason) =>
        {
            Helper.ShowMessage(mainRoot, msgWindowPrefab, "The purchase did not go through: " + reason);
        });
    }
}
