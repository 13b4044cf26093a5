using UnityEngine;

/// <summary>
/// Shows the cards of one deck: its combo cards after its playing cards, with their art in the
/// Atlas Cache.
/// </summary>
public class ItemBrowser : MonoBehaviour
{
    public UIGrid cardGrid;
    public UILabel titleLabel;

    public void ShowDeckBrowser(DeckDefinition deckDef, GameObject cardPrefab, GameObject specialCardPrefab, GameObject strategyCardPrefab)
    {
        gameObject.SetActive(true);
        NGUITools.DestroyChildren(cardGrid.transform);
        titleLabel.text = deckDef.Name;

        CardDeck deck = new CardDeck(deckDef);
        GameObject.Find("Atlas Cache").GetComponent<AtlasCache>().GenerateAtlas(deck.CardImageNames());
        Helper.RenderCards(cardGrid.gameObject, cardPrefab, specialCardPrefab, deck.GetDeck());
        Helper.RenderStrategyCards(cardGrid.gameObject, strategyCardPrefab, deck.strategyCards);
        cardGrid.Reposition();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
