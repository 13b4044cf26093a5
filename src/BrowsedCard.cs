using UnityEngine;

public class BrowsedCard : MonoBehaviour
{
    public CardDefinition standardCard;
    public StrategyCardDefinition strategyCard;

    public bool IsStrategyCard { get { return strategyCard != null; } }

    public static BrowsedCard AttachTo(GameObject cardObj, GameObject counterPrefab, DeckCardList list, int count) { return null; }
    public string GetId() { return null; }
    public string GetName() { return null; }
    public string GetSeries() { return null; }
    public Rarity GetRarity() { return Rarity.Basic; }
    public void UpdateCount(bool add, int count) { }
    public void SetCount(int count) { }
    public void SetRarityVisible(bool visible) { }
    public void SetCounterVisible(bool visible) { }
    public void ChangeParentAndDepth(Transform parent) { }
    public void Reset() { }
    public void UpdateFilter(DeckCardList list) { }
}
