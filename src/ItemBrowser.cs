using UnityEngine;

public class ItemBrowser : MonoBehaviour
{
    public void ShowDeckBrowser(DeckDefinition deckDef, GameObject cardPrefab, GameObject specialCardPrefab, GameObject strategyCardPrefab)
    {
    }
}
