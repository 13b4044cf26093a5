/*
 * Ability that lets the owner discard a played card by dragging it. SetupEffect stores the card,
 * subscribes DisableEffect to startTRHandler and EnableEffect to endTRHandler, and enables at
 * once. Enabling adds or re-enables a DiscardDragDropItem on the card, but only for a non-opponent
 * player. Disabling cancels any drag in progress and switches the component off, and RemoveEffect
 * unsubscribes and then disables.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class Discard : Ability
{
    public Discard() : base()
    {
        name = "Discard";
        description = "This ability allows the card to be removed from the field by dragging out from the Channel into an open area";
        targetType = TargetType.Self;
        isAllowed = true;
        
        cost = 0;
        lifespan = 0;
        numCards = 0;
        attack = 0;
        health = 0;
    }

    public override string IconName { get { return "power_up_icon_discard"; } }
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
        // A newly built delegate still removes the handler added in SetupEffect, because delegate
        // equality compares target and method.
        PlayEvents.startTRHandler -= new PlayEvents.StartTRHandler(DisableEffect);
        PlayEvents.endTRHandler -= new PlayEvents.EndTRHandler(EnableEffect);
        DisableEffect();
    }

    protected override void EnableEffect()
    {
        Helper.Log("init effect " + name + " on " + channelCard.name + " for " + channelCard.player.name);

        // Reusing an existing component keeps repeated end events from stacking extra drag
        // components.
        DiscardDragDropItem discardDragDrop = channelCard.gameObject.GetComponent<DiscardDragDropItem>();

        // Opponent cards never receive the drag component, so only non-opponent players can
        // discard.
        if (isAllowed && !channelCard.player.isOpponent)
        {
            if (discardDragDrop == null)
            {
                discardDragDrop = channelCard.gameObject.AddComponent<DiscardDragDropItem>();
                discardDragDrop.playingCard = channelCard;
            }

            discardDragDrop.enabled = true;
        }
    }

    protected override void DisableEffect()
    {
        Helper.Log("remove effect on " + channelCard.name);
        DiscardDragDropItem discardDragDrop = channelCard.gameObject.GetComponent<DiscardDragDropItem>();

        if (discardDragDrop != null)
        {
            discardDragDrop.ClearMovement();
            discardDragDrop.enabled = false;
        }
    }
}
