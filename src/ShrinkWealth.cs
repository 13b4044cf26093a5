/*
 * One-shot ability that cuts the opposing player's wealth by its cost when the card enters play.
 * SetupEffect picks the other player's display sprite as the missile target. EnableEffect then
 * fires a missile labelled with the cost and calls WealthCutPlayer once. isAllowed is cleared
 * first, so repeat calls do nothing. RemoveEffect and DisableEffect do nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class ShrinkWealth : Ability
{
    public ShrinkWealth()
        : base()
    {
        name = "Energy Punch";
        isAllowed = true;
        targetType = TargetType.Opponent;

        cost = 0;
        lifespan = 0;
        numCards = 0;
        attack = 0;
        health = 0;
        description = "[37BEE5FF]The opponent is dealt a [-][ff0000]damage of %%COST%%[-] [37BEE5FF]energy when this card enters the battlefield[-]";
    }

    public override string IconName { get { return "power_up_icon_energy_punch"; } }
    /// <summary>
    /// The cost field doubles as the damage amount, so %%COST%% shows how much energy is taken.
    /// </summary>
    public override string Description { get { return description.Replace("%%COST%%", cost.ToString()); } }

    public override void SetupEffect(ChannelCard channelCard)
    {
        if (channelCard.player.isOpponent)
        {
            targetObject = GameObject.Find("Player-1/PlayerDisplay/Display/Sprite");
        }
        else
        {
            targetObject = GameObject.Find("Player-2/PlayerDisplay/Display/Sprite");
        }

        this.channelCard = channelCard;
        EnableEffect();
    }

    public override void RemoveEffect(ChannelCard card) { }

    protected override void EnableEffect()
    {
        Helper.Log("init effect " + name + " on " + channelCard.name + " for " + channelCard.player.name + ":" + channelCard.playedChannel.name + " - " + isAllowed);
        
        if (isAllowed)
        {
            // Clearing isAllowed before acting makes the effect fire at most once per instance.
            isAllowed = false;
            ParticleEffects.MissileEffect(channelCard.gameObject, targetObject, true, 0.3f, 0.5f, 0.4f, 1, cost.ToString());
            channelCard.playedChannel.WealthCutPlayer(channelCard.player, false, cost);
        }
    }

    protected override void DisableEffect() { }
}
