using PlayFab.ClientModels;

namespace PlayFab.SLModels
{
    public class DeckLevelStoreItem : PurchasableCatalogItem
    {
        public int level;

        public DeckLevelStoreItem(CatalogItem item) : base(item)
        {
        }
    }
}
