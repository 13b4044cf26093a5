/*
 * One-shot ability that damages the opposing player when its card enters play. SetupEffect picks
 * the other player's display sprite as targetObject, based on whether the card's owner is the
 * opponent. EnableEffect then calls AttackPlayer once with the attack value, clearing isAllowed
 * first so later calls do nothing. RemoveEffect and DisableEffect do nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class ShrinkHealth : Ability
{
    public ShrinkHealth() : base()
    {
        name = "Charging";
        isAllowed = true;
        targetType = TargetType.Opponent;

        cost = 0;
        lifespan = 0;
        numCards = 0;
        attack = 0;
        health = 0;
        description = "[37BEE5FF]The opponent is dealt a [-][ff0000]damage of %%ATTACK%%[-] [37BEE5FF]when this card enters the battlefield[-]";
    }

    public override string IconName { get { return "power_up_icon_charge"; } }
    /// <summary>
    /// %%ATTACK%% is filled with the current attack value each time the text is read.
    /// </summary>
    public override string Description { get { return description.Replace("%%ATTACK%%", attack.ToString()); } }

    public override void SetupEffect(ChannelCard channelCard)
    {
        if (channelCard.player.isOpponent)
        {
            // Scene paths are fixed: an opponent's card targets the Player-1 sprite, and any other
            // card targets Player-2.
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
            isAllowed = false;
            channelCard.playedChannel.AttackPlayer(channelCard.player, false, attack);
        }
    }

    protected override void DisableEffect() { }
}
