/*
 * Channel boost that weakens cards already on the channel. EnableEffect adds this boost as an
 * effect to each card from GetChannelCards(player, false) that was played at or before this one
 * and is not yet in affectedCards. It fires a missile at each such card and queues it for removal
 * when its attack falls to zero or below. Any new hit triggers RefreshChannel for the opponent
 * with that queue. CheckEffect re-runs the pass once, so later calls touch only cards not yet
 * recorded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DowngradeChannel : ChannelBoost
{
    /// <summary>
    /// Keyed by card ID plus "-" plus PlayedTime, so each played card instance receives the effect
    /// once across repeated CheckEffect calls.
    /// </summary>
    private Dictionary<string, double> affectedCards = new Dictionary<string, double>();

    public DowngradeChannel() : base()
    {
        name = "Subdue";
        isAllowed = true;
        targetType = TargetType.Self;

        cost = 0;
        lifespan = 0;
        // numCards is 0 because this boost has no count limit; every qualifying card is hit.
        numCards = 0;
        attack = 0;
        health = 0;
        description = "[37BEE5FF]All your opponent's cards on the channel this card is played to get [-][ff0000]%%ATTACK%%[-]%%SEPARATOR%%[ff0000]%%HEALTH%%[-]";
    }

    public override string IconName { get { return "power_up_icon_subdue"; } }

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

                int playedCount = playedCards.Count;
                int count = 1;

                foreach (ChannelCard playedCard in playedCards)
                {
                    string affectedCardIdentification = playedCard.GetCardDefinition().GetID() + "-" + playedCard.PlayedTime;

                    Helper.Log(channelCard.PlayedTime + " checking against: " + playedCard.name + " played at " + playedCard.PlayedTime + " key: " + affectedCardIdentification);

                    // Uses >=, so a card played at the same time as this one is also affected.
                    if (!affectedCards.ContainsKey(affectedCardIdentification) &&
                            channelCard.PlayedTime >= playedCard.PlayedTime)
                    {
                        Helper.Log(channelCard.PlayedTime + " affecting " + playedCard.name + " played at " + playedCard.PlayedTime);
                        ParticleEffects.MissileEffect(channelCard.gameObject, playedCard.gameObject, true, 0.3f, 0.5f, 0.4f, 0, null);                        
                        // The attack check below is read after the effect is added, so it sees the
                        // reduced value.
                        playedCard.AddEffect(this);

                        // Cards left with attack of zero or less are queued for removal, while the
                        // rest stay with their reduced attack.
                        if (playedCard.GetAttack() <= 0)
                        {
                            cardsToDestroy.Add(playedCard);
                        }

                        affectedCards.Add(affectedCardIdentification, playedCard.PlayedTime);
                        hasChanges = true;
                        count++;
                    }
                }

                // The opponent lookup and refresh happen only when at least one new card was hit.
                if (hasChanges)
                {
                    Player opponent = channelCard.playedChannel.GetOpponent(channelCard);
                    channelCard.RefreshChannel(opponent, cardsToDestroy);
                }

                Helper.Log("End EnableEffect with " + cardsToDestroy.Count + " cards to clear");
            }
        }
    }

    /// <summary>
    /// Opens isAllowed for a single EnableEffect pass and closes it again.
    /// </summary>
    public override void CheckEffect()
    {
        isAllowed = true;
        EnableEffect();
        isAllowed = false;
    }
}
