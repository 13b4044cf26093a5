using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace PlayFab.SLModels
{
    /// <summary>
    /// A catalog item the store sells, with the values the store displays read from its custom
    /// data (image, jsonFile, value, productId).
    /// </summary>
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
        public string ItemImageName() { return ItemKeys()["image"]; }
        public string ItemValue() { return ItemKeys()["value"]; }
        public string ProductID() { return ItemKeys()["productId"]; }

        public Dictionary<string, string> ItemKeys()
        {
            JsonObject data = (JsonObject)JsonWrapper.DeserializeObject(Item.CustomData);
            return data.ToDictionary(pair => pair.Key, pair => pair.Value.ToString());
        }

        /// <summary>
        /// The price in the currency, or null when the item is not sold for it.
        /// </summary>
        public uint? ItemPrice(string currency)
        {
            uint price;
            if (Item.VirtualCurrencyPrices != null && Item.VirtualCurrencyPrices.TryGetValue(currency, out price))
            {
                return price;
            }
            return null;
        }
    }
}
