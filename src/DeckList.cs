using System.Collections.Generic;
using UnityEngine;

public class DeckList : MonoBehaviour
{
    public UIGrid deckGrid;
    public List<DeckListItem> decks = new List<DeckListItem>();

    public void AddDeck(string name, string id) { }
    public void DeleteDeck(string id) { }
}
