using System.Collections.Generic;
using System;

using UnityEngine;

/// <summary>
/// Card Core definition. These should be the strategy cards, ie. the cards used to battle.
/// all cards that extend from this should represent the more interesting cards
/// which could be crafted from these bases
/// </summary>
[System.Serializable]
public class CardDefinition
{
    public string ID;

    public string name;

    public string description;

    public int cost;

    public int lifespan;

    /// <summary>
    /// Type of content this is such as Booster, Drain, etc..
    /// </summary>
    public ContentType contentType;
    /// <summary>
    /// Battle card type Top row of each card 
    /// </summary>
    public CardType cardType;
    /// <summary>
    /// image name for the card .. Using sprite manager
    /// </summary>
    public string imageName;


    /// <summary>
    /// Value of the attack if this is an offence card
    /// </summary>
    public int attack;
    /// <summary>
    /// Defense penetration value, only used if the attack is > 0;
    /// </summary>
    public int dPen;
    /// <summary>
    /// Health of this card, based on cardType, this is health, and penetration and N/A if defence card
    /// </summary>
    public int health;


    /// <summary>
    /// If this card exists in hand and gets discarded, this is the amount of resource it should cost to discard it
    /// </summary>
    public int costToDiscard;


    /// <summary>
    /// Rarity of this card
    /// </summary>
    public Rarity rarity;


    /// <summary>
    /// Name of the series to which the card belongs to
    /// </summary>
    public string series;

    /// <summary>
    /// Abilities of the card
    /// </summary>
    public List<Ability> abilities;

    public CardDefinition()
    {
    }

    public CardDefinition SetID(string id)
    {
        this.ID = id;
        return this;
    }
    public CardDefinition SetName(string name)
    {
        this.name = name;
        return this;
    }

    public CardDefinition SetDescription(string desc)
    {
        this.description = desc;
        return this;
    }

    public CardDefinition SetCost(int cost)
    {
        this.cost = cost;
        return this;
    }

    public CardDefinition SetAttack(int attack)
    {
        // Negative attack is stored as 0.
        this.attack = attack < 0 ? 0 : attack;
        return this;
    }

    public CardDefinition SetHealth(int health)
    {
        this.health = health;
        return this;
    }

    public CardDefinition SetDPen(int dPen)
    {
        this.dPen = dPen;
        return this;
    }

    public virtual CardDefinition SetLifespan(int lifespan)
    {
        this.lifespan = lifespan;
        return this;
    }

    public CardDefinition SetContentType(ContentType type)
    {
        this.contentType = type;
        return this;
    }

    public CardDefinition SetCardType(CardType type)
    {
        this.cardType = type;
        return this;
    }

    public CardDefinition SetImage(string imageName)
    {
        this.imageName = imageName;
        return this;
    }

    public CardDefinition SetCostToDiscard(int costToDiscard)
    {
        this.costToDiscard = costToDiscard;
        return this;
    }

    public CardDefinition SetRarity(Rarity rarity)
    {
        this.rarity = rarity;
        return this;
    }

    public CardDefinition SetSeries(string series)
    {
        this.series = series;
        return this;
    }

    public string GetID()
    {
        return ID;
    }

    public string GetName()
    {
        return name;
    }
    public virtual string GetDescription()
    {
        return description;
    }

    public int GetCost()
    {
        return cost;
    }

    public int GetAttack()
    {
        return attack;
    }

    public int GetHealth()
    {
        return health;
    }

    public int GetDPen()
    {
        return dPen;
    }

    public int GetLifespan()
    {
        return lifespan;
    }

    public ContentType GetContentType()
    {
        return contentType;
    }

    public CardType GetCardType()
    {
        return cardType;
    }

    public string GetImage()
    {
        return imageName;
    }

    public int GetCostToDiscard()
    {
        return costToDiscard;
    }

    public Rarity GetRarity()
    {
        return rarity;
    }

    public string GetSeries()
    {
        return series;
    }

    public virtual CardDefinition Clone()
    {
        // Deep copy, so clones share no lists such as abilities with the source.
        return this.DeepClone();
    }
}

/// <summary>
/// Card that grants a boost of a given type over its lifespan.
/// </summary>
[System.Serializable]
public class BoosterCardDefinition: CardDefinition
{
    public enum BoostType : byte
    {
        Wealth = 0,
        Health = 1
    }
    private int boost;
    private BoostType boosterType;

    /// <summary>
    /// maintain track of remaining boost
    /// </summary>
    public int RemainingBoost;

    public BoosterCardDefinition SetBoost(int boost)
    {
        this.boost = boost;
        return this;
    }

    public BoosterCardDefinition SetBoosterType(BoostType type)
    {
        this.boosterType = type;
        return this;
    }

    public int GetBoost()
    {
        return boost;
    }

    public BoostType GetBoostType()
    {
        return boosterType;
    }

    /// <summary>
    /// Sets the lifespan of the booster.
    /// </summary>
    /// <returns>The lifespan.</returns>
    /// <param name="lifespan">Lifespan.</param>
    public override CardDefinition SetLifespan(int lifespan)
    {
        // Boosters keep the given lifespan; -1 is shown as a boost at the end of each tick.
        this.lifespan = lifespan;
        return this;
    }

    public override string GetDescription()
    {
        if(boosterType == BoostType.Wealth)
        {
            // e.g. lifespan 3 gives " for 3 consecutive ticks".
            var display = lifespan == -1 ? " at the end of each tick" :
            " for " + lifespan.ToString() + " consecutive ticks";
            // The [b][67ff00]...[-][/b] markup is NGUI bold and colour for the boost value.
            return "Starting with the next tick, you will receive "+ Config.WEALTH_TYPE.ToLower() + " boost of [b][67ff00]" + boost.ToString() + "[-][/b]" + display;
        }
        else if(boosterType == BoostType.Health)
        {
            return "This card will provide you with a protection of [b][67ff00]" + boost.ToString() + "[-][/b] against enemy attack, for " + lifespan.ToString() + " ticks.";
        }
        return string.Empty;
    }

    public override CardDefinition Clone()
    {
        CardDefinition ret = base.Clone();
        var card = (BoosterCardDefinition)ret;
        // A fresh clone starts with its full boost remaining.
        card.RemainingBoost = card.boost;
        return ret;
    }
}
