/*
 * Keeps one DeckListItem row in the grid for each saved deck. AddDeck creates a row and names it
 * by the deck id. DeleteDeck finds the row by that id, then removes and destroys it. The grid is
 * repositioned after each change.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's saved decks, one row each.
/// </summary>
public class DeckList : MonoBehaviour
{
    public UIGrid deckGrid;
    public GameObject deckItemPrefab;
    public CollectionBrowser collectionBrowser;
    public List<DeckListItem> decks = new List<DeckListItem>();

    public void AddDeck(string name, string id)
    {
        DeckListItem item = NGUITools.AddChild(deckGrid.gameObject, deckItemPrefab).GetComponent<DeckListItem>();
        item.name = id;
        item.deckId = id;
        item.collectionBrowser = collectionBrowser;
        item.SetName(name);
        decks.Add(item);
        deckGrid.Reposition();
    }

    public void DeleteDeck(string id)
    {
        DeckListItem item = decks.Find(x => x.deckId == id);
        // An unknown id leaves the list unchanged.
        if (item != null)
        {
            decks.Remove(item);
            NGUITools.Destroy(item.gameObject);
            deckGrid.Reposition();
        }
    }
}
