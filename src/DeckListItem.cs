using UnityEngine;

public class DeckListItem : MonoBehaviour
{
    public string deckId;

    public void SetName(string name) { }
}
