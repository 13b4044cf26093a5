/*
 * Ability that lets the owner move a played card to another channel by dragging it. SetupEffect
 * stores the card, hooks DisableEffect to startTRHandler and EnableEffect to endTRHandler, and
 * enables at once. Enabling adds or re-enables a MobilityDragDropItem only for a non-opponent
 * player. Disabling cancels any drag in progress and switches it off. RemoveEffect removes both
 * subscriptions and then disables.
 */
using System;
using UnityEngine;

[Serializable]
public class Mobility : Ability
{
    public Mobility() : base()
    {
        name = "Moving";
        description = "This card can be moved to another channel with an open spot once it's on the battlefield";
        isAllowed = true;
        targetType = TargetType.Self;
        
        cost = 0;
        lifespan = 0;
        numCards = 0;
        attack = 0;
        health = 0;
    }

    public override string IconName { get { return "power_up_icon_move"; } }
    public override string Description { get { return description; } }

    public override void SetupEffect(ChannelCard channelCard)
    {
        this.channelCard = channelCard;
        PlayEvents.startTRHandler += new PlayEvents.StartTRHandler(DisableEffect);
        PlayEvents.endTRHandler += new PlayEvents.EndTRHandler(EnableEffect);
        EnableEffect();
    }

    public override void RemoveEffect(ChannelCard channelCard)
    {
        // Newly built delegates still match the handlers added in SetupEffect, because delegate
        // equality compares target and method.
        PlayEvents.startTRHandler -= new PlayEvents.StartTRHandler(DisableEffect);
        PlayEvents.endTRHandler -= new PlayEvents.EndTRHandler(EnableEffect);
        DisableEffect();
    }

    protected override void EnableEffect()
    {
        Helper.Log("init effect " + name + " on " + channelCard.name + " for " + channelCard.player.name + ":" + channelCard.playedChannel.name + " - " + isAllowed);
        MobilityDragDropItem dragDropItem = channelCard.gameObject.GetComponent<MobilityDragDropItem>();

        // Opponent cards never get the drag component, so only non-opponent players' cards can be
        // moved.
        if (isAllowed && !channelCard.player.isOpponent)
        {
            // Reusing an existing component keeps repeated end events from adding duplicates.
            if (dragDropItem == null)
            {
                dragDropItem = channelCard.gameObject.AddComponent<MobilityDragDropItem>();
                dragDropItem.playingCard = channelCard;
            }

            dragDropItem.enabled = true;
        }
    }

    protected override void DisableEffect()
    {
        Helper.Log("remove effect on " + channelCard.name);
        MobilityDragDropItem dragDropItem = channelCard.gameObject.GetComponent<MobilityDragDropItem>();

        if (dragDropItem != null)
        {
            dragDropItem.ClearMovement();
            dragDropItem.enabled = false;
        }
    }
}
