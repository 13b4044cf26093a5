/*
 * Applies booster cards held per player in playerCache on a channel. Attack spends incoming damage
 * against Health boosters. The UpdateCards coroutine refreshes Wealth and Health boosters, counts
 * down lifespans and collects expired cards, then hands each player's list to
 * RefreshChannelPlayer. That method waits for ClearDeadCards, renames the remaining cards by
 * position and repositions the grid. In turn-based mode only the current player's cards are
 * updated; in other modes every player's are.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleChannel : Channel
{
    /// <summary>
    /// Empty override, so this channel does nothing per frame; card changes come only from Attack
    /// and UpdateCards.
    /// </summary>
    protected override void Update() {}

    /// <summary>
    /// Returns the damage left after the player's Health boosters absorb it in list order, each one
    /// spending its RemainingBoost. Example: attack 5 against boosters holding 3 and 4 leaves them
    /// at 0 and 2 and returns 0. A player missing from playerCache takes the full attack. The cast
    /// assumes every card here has a BoosterCardDefinition.
    /// </summary>
    public int Attack(Player player, int attack)
    {
        if (playerCache.ContainsKey(player))
        {
            List<ChannelCard> channelCards = playerCache[player].channelCards;

            foreach (ChannelCard channelCard in channelCards)
            {
                BoosterCardDefinition card = (BoosterCardDefinition)channelCard.GetCardDefinition();
                BoosterCardDefinition.BoostType boostType = card.GetBoostType();

                if (boostType == BoosterCardDefinition.BoostType.Health)
                {
                    Helper.Log(player.name + ": " + card.RemainingBoost);
                    int boost = card.RemainingBoost;

                    // When the boost equals the attack, both end at zero.
                    if (boost <= attack)
                    {
                        attack -= boost;
                        boost = 0;
                    }
                    else
                    {
                        boost -= attack;
                        attack = 0;
                    }

                    card.RemainingBoost = boost;
                    Helper.Log("remaining boost: " + boost + " attacking back with " + attack);
                }
            }
        }

        return attack;
    }

    public IEnumerator UpdateCards()
    {
        foreach (KeyValuePair<Player, ChannelPlayer> playerCachePair in playerCache)
        {
            List<ChannelCard> playerChannelCards = playerCachePair.Value.channelCards;
            Player player = playerCachePair.Key;
            List<ChannelCard> deadCards = new List<ChannelCard>();

            foreach (ChannelCard channelCard in playerChannelCards)
            {
                BoosterCardDefinition card = (BoosterCardDefinition)channelCard.GetCardDefinition();

                switch (card.GetBoostType())
                {
                    case BoosterCardDefinition.BoostType.Wealth:

                        // The same turn-based check guards each update: in turn-based mode only
                        // the current player's cards change, while other modes update every
                        // player.
                        if (GameManager.PLAY_MODE != GameMode.TURNBASED ||
                            GameManager.PLAY_MODE == GameMode.TURNBASED && player == GameManager.CURRENT_PLAYER)
                        {
                            Helper.Log("updating wealth for " + player.name);
                            player.AddToWealth(card.GetBoost());
                        }

                        break;

                    case BoosterCardDefinition.BoostType.Health:

                        if (GameManager.PLAY_MODE != GameMode.TURNBASED ||
                            GameManager.PLAY_MODE == GameMode.TURNBASED && player == GameManager.CURRENT_PLAYER)
                        {
                            Helper.Log("resetting health boost for " + player.name);                            
                            card.RemainingBoost = card.GetBoost();
                        }

                        break;
                }

                // A lifespan of 1 drops to 0 here and the card is collected below in the same
                // pass. A card already at 0 is collected without being decremented. A negative
                // lifespan is neither changed nor collected.
                if (card.GetLifespan() > 0)
                {
                    if (GameManager.PLAY_MODE != GameMode.TURNBASED ||
                        GameManager.PLAY_MODE == GameMode.TURNBASED && player == GameManager.CURRENT_PLAYER)
                    {
                        Helper.Log("updating special card lifespan for " + player.name);

                        card.SetLifespan(card.GetLifespan() - 1);
                    }
                }

                if (card.GetLifespan() == 0)
                {
                    Helper.Log("destroy card: " + card.GetName() + " " + card.GetBoost() + "-" + card.GetLifespan());
                    deadCards.Add(channelCard);
                }
            }

            // Dead cards are gathered first and removed only after the card loop ends. The
            // coroutine waits for this player's refresh before moving to the next player.
            yield return StartCoroutine(RefreshChannelPlayer(player, deadCards));
        }
    }

    public override IEnumerator RefreshChannelPlayer(Player player, List<ChannelCard> deadCards)
    {
        yield return StartCoroutine(ClearDeadCards(player, deadCards));

        // Indexing throws KeyNotFoundException if the player has no entry in playerCache.
        ChannelPlayer chPlayer = playerCache[player];
        List<ChannelCard> playerChannelCards = chPlayer.channelCards;
        int numPlayerChannelCards = playerChannelCards.Count;

        // Names are rebuilt from list position after the dead cards are cleared, so the remaining
        // cards are numbered 1..n with no gaps.
        for (int i = 0; i < numPlayerChannelCards; i++)
        {
            ChannelCard channelCard = playerChannelCards[i];
            channelCard.name = Helper.GetCardName(channelCard.GetCardDefinition().GetID(), i + 1);
        }

        chPlayer.grid.Reposition();
    }
}
