/*
 * Describes a deck for selection and loading. A deck is either file-based, named by DeckFile, or
 * custom, with its cards held as a JSON array in Cards. IsCustom tells CardDeck which of the two
 * to load.
 */
using UnityEngine;
using PlayFab.Json;

public class DeckDefinition
{
    public int ID;

    public string sID;
    public string Name;

    public string Desc;

    public string DeckFile;

    public string IconName;

    public JsonArray Cards;

    public DeckDefinition()
    {

    }

    /// <summary>
    /// JUST temporary.
    /// </summary>
    /// <param name="id">Id.</param>
    /// <param name="name">Name.</param>
    /// <param name="desc">Desc.</param>
    /// <param name="iconName">Icon name.</param>
    /// <param name="jsonfile">Jsonfile.</param>
    public DeckDefinition(int id, string name, string desc, string iconName, string jsonfile)
    {
        this.ID = id;
        // sID keeps the numeric ID as text so that all decks can be matched by a string ID.
        this.sID = id.ToString();
        this.Name = name;
        this.Desc = desc;
        this.IconName = iconName;
        this.DeckFile = jsonfile;
    }

    /// <summary>
    /// Custom deck: ID stays 0 and DeckFile null, and setting Cards makes IsCustom true.
    /// </summary>
    public DeckDefinition(string id, string name, JsonArray cards, string iconName)
    {
        this.sID = id;
        this.Name = name;
        this.Cards = cards;
        this.IconName = iconName;
    }

    //Do not inline
    public DeckDefinition(string id, string name, string desc, string iconName, string jsonfile)
    {
        this.sID = id;
        this.Name = name;
        this.Desc = desc;
        this.IconName = iconName;
        this.DeckFile = jsonfile;
    }

    public bool IsCustom
    {
        get
        {
            // Any non-null Cards array, even an empty one, counts as custom.
            return this.Cards != null;
        }
    }
}
