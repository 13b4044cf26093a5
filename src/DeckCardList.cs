using System.Collections.Generic;
using UnityEngine;

public class DeckCardList : MonoBehaviour
{
    public UIGrid cardGrid;

    public void RemoveCard(BrowsedCard card) { }
    public void NewDeck() { }
    public void CreateNewSelectCardsList() { }
    public void CheckIfCraftingIsAllowed() { }
    public void LoadDeck(string id, string name, List<CollectionBrowser.NamedDeckItem> cards) { }
}
