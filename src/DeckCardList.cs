/*
 * Runs the list beside the collection browser in two modes. In deck building, CanAdd enforces
 * Config's limits; in crafting, any available copy may be added, and the craft button shows once
 * enough cards are selected. The counts, cards and rows dictionaries are keyed by card id and kept
 * in step by AddCard, RemoveCard and Clear. Every change makes the browser refilter its cards and,
 * while crafting, refreshes the selected count. Saving, deleting and crafting call backend cloud
 * scripts through PlayFab, update the browser only on success, and show any error in a message
 * window.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

/// <summary>
/// The list beside the collection browser: the deck being built, within Config's deck rules, or
/// the cards selected for crafting. Saves and deletes decks and crafts through the backend.
/// </summary>
public class DeckCardList : MonoBehaviour
{
    public UIGrid cardGrid;
    public GameObject listItemPrefab;
    public CollectionBrowser collectionBrowser;
    public UIInput deckName;
    public GameObject msgWindowPrefab;
    public WalletUtils walletUtils;
    public GameObject craftButton;
    public UILabel selectedCardsLabel;
    /// <summary>
    /// The number of selected copies at which the craft button appears and Craft proceeds.
    /// </summary>
    public int craftingCardCount = 5;

    /// <summary>
    /// Stays null until a save returns an id. SaveDeck and DeleteDeck treat null as a deck that has
    /// not been saved.
    /// </summary>
    private string deckId;
    private bool crafting;
    /// <summary>
    /// Holds the number of copies for each card id. RemoveCard drops an id when its count reaches
    /// zero, so every count present is at least one.
    /// </summary>
    private Dictionary<string, int> counts = new Dictionary<string, int>();
    private Dictionary<string, BrowsedCard> cards = new Dictionary<string, BrowsedCard>();
    private Dictionary<string, CardListItem> rows = new Dictionary<string, CardListItem>();

    /// <summary>
    /// Counts copies across all ids; for example, 2 of one card and 3 of another give 5.
    /// </summary>
    private int Total { get { return counts.Values.Sum(); } }

    private int CountOf(string id)
    {
        int count;
        // An id that is not in the list leaves count at its default of 0.
        counts.TryGetValue(id, out count);
        return count;
    }

    /// <summary>
    /// Whether one more copy may join the list; with tell the refusal is shown to the player.
    /// </summary>
    public bool CanAdd(BrowsedCard card, bool tell)
    {
        string refusal = null;
        int inList = CountOf(card.GetId());
        // Availability is checked first, so it applies in both modes; in crafting mode the deck
        // rules below are skipped.
        if (card.Available <= 0)
        {
            refusal = "You have no more copies of " + card.GetName() + ".";
        }
        else if (crafting)
        {
            return true;
        }
        else if (card.IsStrategyCard && Config.DECK_UNIQUE_STRATEGY_CARDS.Contains(card.GetId()) && inList >= 1)
        {
            refusal = card.GetName() + " can be in a deck only once.";
        }
        else if (inList >= Config.DECK_MAX_DUPLICATE_COUNT)
        {
            refusal = "A deck can hold at most " + Config.DECK_MAX_DUPLICATE_COUNT + " copies of a card.";
        }
        else if (!card.IsStrategyCard)
        {
            // The limit is per display category. inCategory adds up the copies of every standard
            // card in the list that maps to the same category; with a maximum of 10 and copies of
            // 6 and 4 already in that category, 10 is reached and the card is refused. A category
            // missing from DECK_CATEGORY_COUNT has no limit.
            int category = GameManager.CARDTYPE_DISPLAY_MAPPING[card.standardCard.GetCardType()];
            int inCategory = cards.Values.Where(c => !c.IsStrategyCard && GameManager.CARDTYPE_DISPLAY_MAPPING[c.standardCard.GetCardType()] == category).Sum(c => counts[c.GetId()]);
            int max;
            if (Config.DECK_CATEGORY_COUNT.TryGetValue(category, out max) && inCategory >= max)
            {
                refusal = "A deck can hold at most " + max + " " + Config.CARD_CATEGORY_NAMES[category] + " cards.";
            }
        }

        // With tell false, as in BrowsedCard.UpdateFilter's greying, the refusal is worked out but
        // not shown.
        if (refusal != null && tell)
        {
            Helper.ShowMessage(GameObject.Find("Main"), msgWindowPrefab, refusal);
        }
        return refusal == null;
    }

    public void AddCard(BrowsedCard card)
    {
        // A refused add shows its message and changes nothing.
        if (!CanAdd(card, true)) { return; }
        string id = card.GetId();
        counts[id] = CountOf(id) + 1;
        cards[id] = card;
        // An existing row is reused. Unity's == null also treats a destroyed row as missing, so
        // after Clear destroys the grid's children a fresh row is made.
        if (!rows.ContainsKey(id) || rows[id] == null)
        {
            rows[id] = NGUITools.AddChild(cardGrid.gameObject, listItemPrefab).GetComponent<CardListItem>();
            rows[id].Initialize(card, this);
        }
        rows[id].SetCounter(counts[id]);
        cardGrid.Reposition();
        // The card's used count rises, so its Available count and label drop by one.
        card.UpdateCount(true, 1);
        Changed();
    }

    public void RemoveCard(BrowsedCard card)
    {
        string id = card.GetId();
        // The card must already be in the list, because the indexer throws KeyNotFoundException
        // for an absent id.
        counts[id]--;
        if (counts[id] == 0)
        {
            counts.Remove(id);
            cards.Remove(id);
            rows.Remove(id);
        }
        card.UpdateCount(true, -1);
        Changed();
    }

    private void Changed()
    {
        collectionBrowser.UpdateValidCards();
        if (crafting)
        {
            selectedCardsLabel.text = "Selected Cards:" + Total;
            CheckIfCraftingIsAllowed();
        }
    }

    private void Clear()
    {
        // Rows are destroyed and each card is reset to zero used copies and full alpha; this must
        // happen before cards is emptied, or those cards would stay marked as used.
        NGUITools.DestroyChildren(cardGrid.transform);
        foreach (BrowsedCard card in cards.Values)
        {
            card.Reset();
        }
        counts.Clear();
        cards.Clear();
        rows.Clear();
    }

    public void NewDeck()
    {
        Clear();
        crafting = false;
        // A null id makes the next save a new deck, and a new deck is counted against
        // MAX_DECK_COUNT.
        deckId = null;
        deckName.value = "New Deck";
        collectionBrowser.UpdateValidCards();
    }

    public void LoadDeck(string id, string name, List<CollectionBrowser.NamedDeckItem> deckCards)
    {
        // NewDeck clears the list first, so loading a deck never adds to what was shown. Each copy
        // goes through AddCard, so the deck rules apply, and any refused copy is left out with a
        // message.
        NewDeck();
        deckId = id;
        deckName.value = name;
        foreach (CollectionBrowser.NamedDeckItem item in deckCards)
        {
            for (int i = 0; i < item.Count; i++)
            {
                AddCard(collectionBrowser.FindById(item.Id));
            }
        }
    }

    public void CreateNewSelectCardsList()
    {
        Clear();
        // Crafting mode lifts the deck rules in CanAdd.
        crafting = true;
        selectedCardsLabel.text = "Selected Cards:0";
        CheckIfCraftingIsAllowed();
    }

    public void CheckIfCraftingIsAllowed()
    {
        craftButton.SetActive(Total >= craftingCardCount);
    }

    public void SaveDeck()
    {
        // Only a new deck counts against the limit, so an existing deck can still be saved when
        // the limit has been reached.
        if (deckId == null && collectionBrowser.decks.Count >= Config.MAX_DECK_COUNT)
        {
            Helper.ShowMessage(GameObject.Find("Main"), msgWindowPrefab, "You can keep at most " + Config.MAX_DECK_COUNT + " decks.");
            return;
        }
        // A match deals a hand of 5 playing cards from the deck; combo cards are not dealt.
        if (cards.Values.Where(c => !c.IsStrategyCard).Sum(c => counts[c.GetId()]) < 5)
        {
            Helper.ShowMessage(GameObject.Find("Main"), msgWindowPrefab, "A deck needs at least 5 cards that are not combo cards, a full hand.");
            return;
        }
        // The name is read before the asynchronous call, so the callback stores the same name that
        // was sent.
        string name = deckName.value;
        var request = new ExecuteCloudScriptRequest
        {
            FunctionName = "saveDeck",
            FunctionParameter = new { id = deckId, name = name, cards = counts.Select(c => new { card = c.Key, count = c.Value }).ToList() }
        };
        PlayFabClientAPI.ExecuteCloudScript(request, (result) =>
        {
            // The id the backend returns becomes deckId, so later saves of this deck send that id.
            deckId = (string)((JsonObject)result.FunctionResult)["id"];
            List<CardDeck.DeckItem> standardCards = cards.Values.Where(c => !c.IsStrategyCard).Select(c => new CardDeck.DeckItem { Card = c.standardCard, Count = counts[c.GetId()] }).ToList();
            List<StrategyCardDefinition> strategyCards = cards.Values.Where(c => c.IsStrategyCard).Select(c => c.strategyCard).ToList();
            collectionBrowser.SetDeck(deckId, name, standardCards, strategyCards);
            collectionBrowser.SwitchToDeckList();
        }, ShowError);
    }

    public void DeleteDeck()
    {
        if (deckId == null) { return; }
        // The id is copied so that the callback removes the deck that was asked for, even if
        // deckId changes before the callback runs.
        string id = deckId;
        var request = new ExecuteCloudScriptRequest { FunctionName = "deleteDeck", FunctionParameter = new { id = id } };
        PlayFabClientAPI.ExecuteCloudScript(request, (result) =>
        {
            collectionBrowser.DeleteDeck(id);
            collectionBrowser.SwitchToDeckList();
        }, ShowError);
    }

    public void Craft()
    {
        if (Total < craftingCardCount) { return; }
        var request = new ExecuteCloudScriptRequest
        {
            FunctionName = "craftCards",
            FunctionParameter = new { cards = counts.SelectMany(c => Enumerable.Repeat(c.Key, c.Value)).ToList() }
        };
        PlayFabClientAPI.ExecuteCloudScript(request, (result) =>
        {
            // The local wallet grows by Config's crafting amounts only after the backend reports
            // success.
            walletUtils.AddSilver(Config.CRAFTING_SILVER_COUNT);
            walletUtils.AddGold(Config.CRAFTING_GOLD_COUNT);
            StartCoroutine(ReloadAfterCrafting());
        }, ShowError);
    }

    private IEnumerator ReloadAfterCrafting()
    {
        // The list is cleared, the collection is reloaded and awaited, and only then is the page
        // redrawn and an empty crafting list started, so the new list uses the reloaded cards.
        Clear();
        yield return StartCoroutine(collectionBrowser.LoadCardCollection());
        collectionBrowser.DisplayPage();
        CreateNewSelectCardsList();
        if (GameManager.PLAY_MODE == GameMode.TUTORIAL)
        {
            EventManager.Instance.TriggerOnContinue();
        }
    }

    private void ShowError(PlayFabError err)
    {
        Helper.ShowPlayFabError(err, GameObject.Find("Main"), msgWindowPrefab);
    }
}
