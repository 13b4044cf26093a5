using PlayFab.SLModels;
using UnityEngine;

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
    }

    protected virtual void OnDoubleClick() { }
    protected virtual void PurchaseSuccess() { }
    public virtual void BuyInSilver() { }
    public void BuyInGold() { }
    public virtual void ProcessPay() { }
    public void BuyItemWith(PurchasableCatalogItem item, string currency) { }
    public void PerformGoldPurchase(string productId) { }
}
