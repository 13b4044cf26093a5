/*
 * Holds a deck of cards and deals hands from it. A deck is built from a DeckDefinition, either
 * from its inline JSON or from a deck file. Each entry becomes a standard card kept with its copy
 * count, or a strategy card kept in a separate list. Reset expands the standard entries into a
 * live pile of clones. DealHand takes cards from the front of that pile and rebuilds and shuffles
 * it when too few remain. m_itemList is set only by LoadFromJson, so a deck made with the empty
 * constructor needs that call before dealing or searching.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections;
using PlayFab.Json;
using PlayFab.ClientModels;

[System.Serializable]
public class CardDeck
{
    [System.Serializable]
    public class DeckItem
    {
        public CardDefinition Card;
        public int Count = 1;
    }

    /// <summary>
    /// Template entries with their copy counts. They are never dealt themselves: Reset and FindOne
    /// hand out clones of them.
    /// </summary>
    protected DeckItem[] m_itemList;

    /// <summary>
    /// this is the list of cards in the deck
    /// when we deal a hand, we take cards off the front of this list.
    /// When there are not enough cards left, the deck is rebuilt and shuffled.
    /// </summary>
    private List<CardDefinition> m_cards = new List<CardDefinition>();

    /// <summary>
    /// Strategy cards never enter the dealt pile. They are reached only through FindOneStrategy and
    /// CardImageNames.
    /// </summary>
    public List<StrategyCardDefinition> strategyCards = new List<StrategyCardDefinition>();

    public CardDeck()
    {

    }

    public CardDeck(DeckDefinition deckDef)
    {
        // Custom decks carry their card JSON directly, and the others name a deck file to load.
        if (deckDef.IsCustom)
        {
            LoadFromJson(deckDef.Cards);
        }
        else
        {
            LoadFromFile(deckDef);
        }
    }

    private IEnumerator LoadAtlasFromPath(string path, System.Action<Texture> result)
    {
        WWW data = new WWW(path);
        yield return data;
        Helper.Log(data.size);
        result(data == null ? null : data.texture);
    }

    /// <summary>
    /// Loads the json from file.
    /// </summary>
    /// <param name='deckDef'>
    /// Deck definition.
    /// </param>
    public void LoadFromFile(DeckDefinition deckDef)
    {
        // Looked up as a Resources path with no extension: DeckFile "starter" gives
        // "Decks/starter/deck".
        string filename = "Decks/" + deckDef.DeckFile + "/deck";

        Helper.Log("checking deck at: " + filename);

        TextAsset t = (TextAsset)Resources.Load(filename, typeof(TextAsset));
        Helper.Log(t);
        JsonObject deckJson = null;
        string deckText = null;
        if (t != null)
        {
            deckJson = JsonWrapper.DeserializeObject<JsonObject>(t.text);
        }
        else
        {
            deckText = null;
            // If no bundled resource exists, the same deck is read from persistent storage as
            // "Decks/starter/deck.json".
            filename = Application.persistentDataPath + "/Decks/" + deckDef.DeckFile + "/deck.json";
            try
            {
                deckText = File.ReadAllText(filename);
                deckJson = (JsonObject)JsonWrapper.DeserializeObject(deckText);
            }
            catch(FileNotFoundException)
            {
                Helper.Log("download from server");
            }
        }

        var deckArray = (JsonArray)deckJson["cards"];
        LoadFromJson(deckArray);
    }

    public void LoadFromJson(PlayFab.Json.JsonArray deckData)
    {
        var deckList = new List<CardDeck.DeckItem>();
        foreach (JsonObject item in deckData)
        {
            // The JSON parser yields the number as an unsigned long, so it is unboxed to ulong
            // before narrowing to int.
            var count = (int)((ulong)item["count"]);
            var card = item["card"];
            var cardJson = JsonWrapper.SerializeObject(card);
            var cardObject = JsonWrapper.DeserializeObject<CatalogItem>(cardJson);
            // The card object is re-serialized and read back as a CatalogItem, and its CustomData
            // string is then parsed as JSON. The copy count passed here is 1; the JSON count is
            // applied only to standard cards below.
            Helper.StrategyOrStrandardCard deserializedCard = Helper.DeserializeCard(cardObject.ItemId, cardObject.Description, (PlayFab.Json.JsonObject)PlayFab.Json.JsonWrapper.DeserializeObject(cardObject.CustomData), 1);
            if (deserializedCard.IsStrategyCard)
            {
                // A strategy entry is added once, whatever its count.
                strategyCards.Add(deserializedCard.strategyCard);
            }
            else
            {
                var deckItem = new CardDeck.DeckItem();
                deckItem.Count = count;
                deckItem.Card = deserializedCard.standardCard;
                deckList.Add(deckItem);
            }
        }
        m_itemList = deckList.ToArray();

        // Fills the live pile from the new templates, in template order. It is not shuffled here.
        Reset();
    }

    public IEnumerable<string> CardImageNames()
    {
        // Gives every card image, then the ability icons of cards that have abilities, then each
        // strategy card's image and icon. Duplicates are kept.
        return m_itemList.Select((cardDef) => {
            return cardDef.Card.GetImage();
        }).Concat (m_itemList.Where ((cardDef) => {
            return cardDef.Card.abilities != null;
        }).SelectMany ((cardDef) => {
            return cardDef.Card.abilities.Select((ability) => {
                return ability.IconName;
            });
        })).Concat (strategyCards.Select ((stratDef) => {
            return stratDef.ImageName;
        })).Concat (strategyCards.Select ((stratDef) => {
            return stratDef.IconName;
        }));
    }

    protected void Reset()
    {
        m_cards.Clear();
        foreach (var item in m_itemList)
        {
            for (int i = 0; i < item.Count; i++)
            {
                // Each copy is a separate clone, so per-card state such as a booster's
                // RemainingBoost is not shared.
                m_cards.Add(item.Card.Clone());
            }
        }
    }

    /// <summary>
    /// Shuffle this instance.
    /// </summary>
    public void Shuffle()
    {
        Helper.Log("shuffle");

        for (int i = 0; i < m_cards.Count; i++)
        {
            // Each position is swapped with a random position anywhere in the list, which may lie
            // before it.
            int r = Random.Range(0, m_cards.Count);
            if (r != i)
            {
                CardDefinition c = m_cards[i];
                m_cards[i] = m_cards[r];
                m_cards[r] = c;
            }
        }
    }

    /// <summary>
    /// Pop this instance.
    /// </summary>
    private CardDefinition Pop()
    {
        int i = m_cards.Count - 1;
        if (i >= 0)
        {
            CardDefinition c = m_cards[i];
            m_cards.RemoveAt(i);
            return c;
        }
        return null;
    }

    /// <summary>
    /// Takes the first card off the deck.
    /// </summary>
    private CardDefinition GetOne()
    {
        if (m_cards.Count > 0)
        {
            CardDefinition c = m_cards[0];
            m_cards.RemoveAt(0);
            return c;
        }
        return null;
    }

    public List<CardDefinition> DealHand(int size)
    {
        // With too few cards left, for example 3 left and a hand of 5, the pile is rebuilt to the
        // full template count and shuffled before dealing.
        if (m_cards.Count < size)
        {
            Reset();
            Shuffle();
        }

        var ret = new List<CardDefinition>(size);
        for (int i = 0; i < size; i++)
        {
            // Cards come off the front, so Pop and the end of the list are not used here.
            ret.Add(GetOne());
        }
        return ret;
    }

    public CardDefinition FindOne(string cardID)
    {
        foreach(var item in m_itemList)
        {
            if(item.Card.GetID() == cardID)
            {
                // Returns a clone of the first template with a matching ID, so the pile and
                // templates are unchanged.
                return item.Card.Clone();
            }
        }

        return null;
    }

    public StrategyCardDefinition FindOneStrategy(string cardID)
    {
        foreach (var item in strategyCards)
        {
            if (item.ID == cardID)
            {
                return item.Clone();
            }
        }

        return null;
    }

    /// <summary>
    /// Adds the back to deck.
    /// </summary>
    public void AddBackToDeck(List<CardDefinition> handCards)
    {
        // Returned cards join the pile, and the whole pile is shuffled again.
        m_cards.AddRange(handCards);
        Shuffle();
    }

    public List<CardDefinition> GetDeck()
    {
        // The live list itself is returned, so changes to it change the deck.
        return m_cards;
    }
}
