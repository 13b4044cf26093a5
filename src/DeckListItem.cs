using UnityEngine;

/// <summary>
/// A saved deck in the deck list; a click opens it in the deck builder.
/// </summary>
public class DeckListItem : MonoBehaviour
{
    public string deckId;
    public UILabel nameLabel;
    public CollectionBrowser collectionBrowser;

    public void SetName(string name)
    {
        nameLabel.text = name;
    }

    void OnClick()
    {
        collectionBrowser.SwitchToDeckBuilder(deckId);
    }
}
