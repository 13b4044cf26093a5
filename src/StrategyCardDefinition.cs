using System.Collections.Generic;
using System;

using UnityEngine;

/// <summary>
/// Strategy card class
/// </summary>
[System.Serializable]
public class StrategyCardDefinition
{
    /// <summary>
    /// Unique id of the card
    /// </summary>
    private string id;

    /// <summary>
    /// Physical damage the card can inflict as scratch damage if used alone
    /// </summary>
    private int attack;

    /// <summary>
    /// This cannot be reduced by anything. Used in calculating scratch damage when player is down
    /// </summary>
    private int health;

    /// <summary>
    /// Name of the card
    /// </summary>
    private string name;

    /// <summary>
    /// Enum defining rarity of this card
    /// </summary>
    private Rarity rarity;

    /// <summary>
    /// Details about what this card is meant to do
    /// </summary>
    private string description;

    /// <summary>
    /// Background image of the card
    /// </summary>
    private string imageName;

    /// <summary>
    /// Name of the series to which the card belongs.
    /// </summary>
    private string series;

    /// <summary>
    /// List of combinations of cards which will be used up while playing this card
    /// </summary>
    private List<Dictionary<CardType, int>> cardCombinations = new List<Dictionary<CardType, int>>();

    /// <summary>
    /// Private constructor ... to enforce use of constructor with parameters which can be deserilalized from server response.
    /// </summary>
    private StrategyCardDefinition()
    {
    }

    /// <summary>
    /// All properties have private setters, so this constructor is the only way to set values from
    /// outside.
    /// </summary>
    public StrategyCardDefinition(string id, string name, string image, string description, List<Dictionary<CardType, int>> cardCombinations, int attack, int health, Rarity rarity, string series)
    {
        ID = id;
        Attack = attack;
        Health = health;
        Rarity = rarity;
        Name = name;
        ImageName = image;
        CardCombinations = cardCombinations;
        Description = description;
        Series = series;
    }

    public string ID {
        get {
            return id;
        }

        private set {
            this.id = value;
        }
    }

    public List<Dictionary<CardType, int>> CardCombinations {
        get {
            return this.cardCombinations;
        }

        private set {
            this.cardCombinations = value;
        }
    }

    public int Attack {
        get {
            return this.attack;
        }

        private set {
            this.attack = value;
        }
    }

    public int Health {
        get {
            return this.health;
        }

        private set {
            this.health = value;
        }
    }

    public string Name {
        get {
            return this.name;
        }

        private set {
            this.name = value;
        }
    }

    public string Description {
        get {
            return this.description;
        }

        private set {
            this.description = value;
        }
    }

    /// <summary>
    /// Icon sprite name is derived from the image name, e.g. "fire" gives "fire_icon".
    /// </summary>
    public string IconName {
        get {
            return this.ImageName + "_icon";
        }
    }

    public string ImageName {
        get {
            return this.imageName;
        }

        private set {
            this.imageName = value;
        }
    }

    public Rarity Rarity {
        get {
            return this.rarity;
        }

        private set {
            this.rarity = value;
        }
    }

    public string Series {
        get {
            return this.series;
        }

        private set {
            this.series = value;
        }
    }

    /// <summary>
    /// Deep copy, so cardCombinations dictionaries are not shared with the source.
    /// </summary>
    public StrategyCardDefinition Clone()
    {
        return this.DeepClone();
    }
}
