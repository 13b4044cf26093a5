using PlayFab.ClientModels;

namespace PlayFab.SLModels
{
    /// <summary>
    /// A random deck of a level, sold in the store.
    /// </summary>
    public class DeckLevelStoreItem : PurchasableCatalogItem
    {
        public int level;

        public DeckLevelStoreItem(CatalogItem item) : base(item)
        {
            level = int.Parse(ItemKeys()["level"]);
        }
    }
}
