using System.Collections.Generic;
using PlayFab.ClientModels;

namespace PlayFab.SLModels
{
    public class PurchasableCatalogItem
    {
        public CatalogItem Item;

        public PurchasableCatalogItem(CatalogItem item)
        {
            Item = item;
        }

        public string ItemId() { return Item.ItemId; }
        public string ItemName() { return Item.DisplayName; }
        public string ItemDescription() { return Item.Description; }
        public string ItemImageName() { return null; }
        public Dictionary<string, string> ItemKeys() { return null; }
        public uint? ItemPrice(string currency) { return null; }
        public string ItemValue() { return null; }
        public string ProductID() { return null; }
    }
}
