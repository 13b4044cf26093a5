using UnityEngine;

/// <summary>
/// A card in the collection browser: its owned count, the copies of it in the deck or crafting
/// list, and whether the list may take another copy (greyed when not). A click asks the list to
/// add a copy, and the list says why it refuses.
/// </summary>
public class BrowsedCard : MonoBehaviour
{
    public CardDefinition standardCard;
    public StrategyCardDefinition strategyCard;

    private DeckCardList list;
    private GameObject counter;
    private UILabel countLabel;
    private int count;
    private int used;

    public bool IsStrategyCard { get { return strategyCard != null; } }

    public static BrowsedCard AttachTo(GameObject cardObj, GameObject counterPrefab, DeckCardList list, int count)
    {
        BrowsedCard card = cardObj.AddComponent<BrowsedCard>();
        PlayerCard playerCard = cardObj.GetComponent<PlayerCard>();
        if (playerCard != null)
        {
            card.standardCard = playerCard.GetCardDefinition();
        }
        else
        {
            card.strategyCard = cardObj.GetComponent<StrategyCardBase>().GetDefinition();
        }
        card.list = list;
        card.counter = NGUITools.AddChild(cardObj, counterPrefab);
        card.countLabel = card.counter.GetComponentInChildren<UILabel>();
        card.SetRarityVisible(false);
        card.SetCount(count);
        return card;
    }

    public string GetId() { return IsStrategyCard ? strategyCard.ID : standardCard.GetID(); }
    public string GetName() { return IsStrategyCard ? strategyCard.Name : standardCard.GetName(); }
    public string GetSeries() { return IsStrategyCard ? strategyCard.Series : standardCard.GetSeries(); }
    public Rarity GetRarity() { return IsStrategyCard ? strategyCard.Rarity : standardCard.GetRarity(); }
    public int Available { get { return count - used; } }

    /// <summary>
    /// With inList the copies in the list change by amount; otherwise a positive amount is shown
    /// (the copies in an opened pack) and zero shows the copies still available.
    /// </summary>
    public void UpdateCount(bool inList, int amount)
    {
        if (inList) { used += amount; }
        countLabel.text = (!inList && amount > 0 ? amount : Available).ToString();
    }

    public void SetCount(int count)
    {
        this.count = count;
        UpdateCount(false, 0);
    }

    public void SetRarityVisible(bool visible)
    {
        counter.transform.Find("Rarity").gameObject.SetActive(visible);
    }

    public void SetCounterVisible(bool visible)
    {
        counter.SetActive(visible);
    }

    public void ChangeParentAndDepth(Transform parent)
    {
        transform.parent = parent;
    }

    public void Reset()
    {
        used = 0;
        SetAllowed(true);
        UpdateCount(false, 0);
    }

    public void UpdateFilter(DeckCardList list)
    {
        SetAllowed(list.CanAdd(this, false));
    }

    private void SetAllowed(bool allowed)
    {
        foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
        {
            widget.alpha = allowed ? 1f : 0.4f;
        }
    }

    void OnClick()
    {
        if (list.gameObject.activeSelf)
        {
            list.AddCard(this);
        }
    }
}
