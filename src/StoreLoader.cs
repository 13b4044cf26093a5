/*
 * One catalog request fills all four selectors inside its success callback, each with the items
 * whose ItemClass matches exactly. Deck levels are wrapped as DeckLevelStoreItem and cast up, so
 * every selector gets the same list type. A failed request fills none of them and shows the error
 * under Main.
 */
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.SLModels;
using UnityEngine;

/// <summary>
/// Fills the Store's selectors with what the catalog sells: booster packs, decks, deck levels and
/// gold.
/// </summary>
public class StoreLoader : MonoBehaviour
{
    public ItemSelector boosterPackSelector;
    public ItemSelector deckSelector;
    public ItemSelector deckLevelSelector;
    public ItemSelector goldSelector;
    public GameObject msgWindowPrefab;

    void Start()
    {
        PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest(), (result) =>
        {
            boosterPackSelector.ShowItems(Items(result.Catalog, "BoosterPack"));
            deckSelector.ShowItems(Items(result.Catalog, "Deck"));
            deckLevelSelector.ShowItems(result.Catalog.Where(item => item.ItemClass == "DeckLevel").Select(item => (PurchasableCatalogItem)new DeckLevelStoreItem(item)).ToList());
            goldSelector.ShowItems(Items(result.Catalog, "Gold"));
        }, (err) =>
        {
            Helper.ShowPlayFabError(err, GameObject.Find("Main"), msgWindowPrefab);
        });
    }

    private List<PurchasableCatalogItem> Items(List<CatalogItem> catalog, string itemClass)
    {
        // Classes that match nothing are skipped; no match gives an empty list rather than null.
        return catalog.Where(item => item.ItemClass == itemClass).Select(item => new PurchasableCatalogItem(item)).ToList();
    }
}
