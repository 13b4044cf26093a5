/*
 * Channel boost that destroys cards played earlier on the same channel. EnableEffect walks the
 * list from GetChannelCards(player, false) from last to first and fires a missile at up to
 * numCards of the older ones. It passes them to RefreshChannel for the opponent. affectedCards
 * stops a card instance from being counted twice, and killedCards tracks what this boost has
 * destroyed. If killedCards ever exceeds numCards, entries from its front are resurrected until
 * numCards remain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ChannelBust : ChannelBoost
{
    /// <summary>
    /// Keys are the card ID plus "-" plus PlayedTime, and values hold the played time. Every older
    /// card checked is recorded, including those beyond numCards, so later passes never destroy
    /// them.
    /// </summary>
    private Dictionary<string, double> affectedCards = new Dictionary<string, double>();
    // Played cards are scene objects and cannot be cloned with the card, so a clone starts with
    // an empty list.
    [NonSerialized]
    private List<ChannelCard> killedCards = new List<ChannelCard>();

    /// <summary>
    /// Field initializers do not run on deserialization, so the NonSerialized list is recreated
    /// here to keep killedCards from being null.
    /// </summary>
    [System.Runtime.Serialization.OnDeserialized]
    private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
    {
        killedCards = new List<ChannelCard>();
    }

    public ChannelBust() : base()
    {
        name = "Blistering";
        isAllowed = true;
        targetType = TargetType.Self;

        cost = 0;
        lifespan = 0;
        numCards = 1;
        attack = 0;
        health = 0;
    }

    public override string Name { get { return numCards <= 1 ? "Assault" : "Super Assault"; } }
    public override string Description { get { return (numCards == 0 ? "[37BEE5FF]The opponent's last card on the channel this card is played to is destroyed[-]" : "[37BEE5FF]The opponent's last [-][ff0000]" + numCards.ToString() + "[-] [37BEE5FF]card(s) on the channel this card are played to is destroyed[-]"); } }
    public override string IconName { get { return numCards <= 1 ? "power_up_icon_assault" : "power_up_icon_super_assault"; } }

    /// <summary>
    /// Forgets a card so it no longer counts toward the killedCards limit.
    /// </summary>
    public override void UpdateEffect(ChannelCard card)
    {
        killedCards.Remove(card);
    }

    protected override void EnableEffect()
    {
        Helper.Log("check effect " + name + " on " + channelCard.name + " for " + channelCard.player.name + ":" + channelCard.playedChannel.name + " - " + isAllowed);

        if (isAllowed)
        {
            isAllowed = false;
            List<ChannelCard> playedCards = channelCard.playedChannel.GetChannelCards(channelCard.player, false);

            if (playedCards != null)
            {
                GameObject affect = Resources.Load<GameObject>("Abilities/Channel Bust");
                List<ChannelCard> cardsToDestroy = new List<ChannelCard>();
                bool hasChanges = false;
                // count numbers the qualifying older cards from the end of the list, and only
                // counts 1..numCards are destroyed. Example: with numCards 1 and three unseen
                // older cards, only the last-listed card is destroyed, but all three are recorded.
                int count = 1;

                int playedCount = playedCards.Count;

                for (int i = playedCount - 1; i >= 0; i--)
                {
                    ChannelCard playedCard = playedCards[i];
                    string affectedCardIdentification = playedCard.GetCardDefinition().GetID() + "-" + playedCard.PlayedTime;
                    
                    Helper.Log(channelCard.PlayedTime + " checking against: " + playedCard.name + " played at " + playedCard.PlayedTime + " key: " + affectedCardIdentification);

                    // Only cards played strictly before this one, and not already recorded,
                    // qualify; a card with the same PlayedTime is skipped.
                    if (!affectedCards.ContainsKey(affectedCardIdentification) &&
                            channelCard.PlayedTime > playedCard.PlayedTime)
                    {
                        Debug.Log("checking: " + playedCount + ":" + i + ";" + numCards + ":" + count);
                        
                        if (count <= numCards)
                        {
                            Helper.Log(channelCard.PlayedTime + " affecting " + playedCard.name + " played at " + playedCard.PlayedTime);
                            ParticleEffects.MissileEffect(channelCard.gameObject, playedCard.gameObject, true, 0.3f, 0.5f, 0.4f, 0, null);
                            cardsToDestroy.Add(playedCard);
                            killedCards.Add(playedCard);
                        }

                        affectedCards.Add(affectedCardIdentification, playedCard.PlayedTime);
                        hasChanges = true;
                        count++;
                    }
                }

                Player opponent = channelCard.playedChannel.GetOpponent(channelCard);

                // RefreshChannel runs whenever new cards were recorded, even if none of them fell
                // within numCards.
                if (hasChanges) channelCard.RefreshChannel(opponent, cardsToDestroy);

                // Example: with 3 killed and numCards 1, the checks give 3-1=2 and 3-2=1, both >=
                // 1, so the first two are resurrected. The third gives 0 and is kept, leaving one
                // entry.
                if (killedCards.Count > numCards) {
                    count = 1;
                    playedCount = killedCards.Count;

                    Debug.Log(playedCount + " against " + numCards + " to kill");
                    
                    // The loop iterates a copy because it removes entries from killedCards as it
                    // goes.
                    ChannelCard[] killedCardsCopy = new ChannelCard[playedCount];
                    killedCards.CopyTo(killedCardsCopy);

                    foreach (ChannelCard killedCard in killedCardsCopy)
                    {
                        if (playedCount - count >= numCards)
                        {
                            Debug.Log("resurrecting " + killedCard.name);
                            killedCard.playedChannel.ResurrectOnChannel(opponent, killedCard);
                            killedCards.Remove(killedCard);
                        }

                        count++;
                    }
                }

                Helper.Log("End EnableEffect with " + cardsToDestroy.Count + " cards to clear");
            }
        }
    }

    /// <summary>
    /// Opens isAllowed for exactly one EnableEffect pass and closes it again. Later checks pick up
    /// newly qualifying cards without leaving the effect armed.
    /// </summary>
    public override void CheckEffect()
    {
        isAllowed = true;
        EnableEffect();
        isAllowed = false;
    }
}
