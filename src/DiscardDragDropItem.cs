/*
 * Drag handler that discards a played card. StartDragging spawns the "Abilities/Discard" prefab
 * under the card, points the current touch at it and starts its drag, and the spawned copy acts on
 * release. Releasing over nothing discards the card through its channel's RefreshChannelPlayer;
 * releasing over a surface runs the base release with no surface. Either way the copy destroys
 * itself, and ClearMovement lets the original cancel a drag in progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DiscardDragDropItem : UIDragDropItem
{
    public ChannelCard playingCard;
    private bool isMoving = false;
    /// <summary>
    /// The spawned copy; it is set only on the original card's component, not on the copy.
    /// </summary>
    private DiscardDragDropItem movingItem;

    public override void StartDragging()
    {
        GameObject pfb = Resources.Load<GameObject>("Abilities/Discard");
        GameObject go = NGUITools.AddChild(gameObject, pfb);

        // Pointing the current touch at the copy routes the following drag events to it instead of
        // the card.
        UICamera.currentTouch.pressed = go;
        UICamera.currentTouch.dragged = go;

        movingItem = go.GetComponent<DiscardDragDropItem>();
        movingItem.playingCard = playingCard;
        // Start is called directly so the copy is set up before OnDragDropStart runs in the same
        // call.
        movingItem.Start();
        movingItem.OnDragDropStart();
    }

    protected override void OnDragDropStart()
    {
        isMoving = true;
        Helper.Log("starting and setting to: " + isMoving);
        base.OnDragDropStart();
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        Helper.Log(name + " dropped on:" + surface + " moving:" + isMoving);
        isMoving = false;
        Helper.Log("dropped card: " + playingCard.GetEffectedCardDefinition().GetName() + " moving: " + isMoving);

        // A null surface means release over empty space, which is the discard gesture.
        if (surface == null)
        {
            StartCoroutine(ClearMovingObject(true));
            return;
        }

        StartCoroutine(ClearMovingObject(false));
    }

    private IEnumerator ClearMovingObject(bool discard)
    {
        Helper.Log("clearing movement for " + playingCard.name);

        if (discard)
        {
            GetComponent<AudioSource>().Play();
            yield return new WaitForSeconds(0.1f);
            Transform ui = gameObject.transform.Find("Display");
            ui.gameObject.SetActive(false);

            Channel channel = playingCard.playedChannel;
            Player player = playingCard.player;
            List<ChannelCard> deadCards = new List<ChannelCard>();

            deadCards.Add(playingCard);

            // The played card is handed to the channel refresh as the only dead card, and the copy
            // waits for that refresh to finish.
            yield return StartCoroutine(channel.RefreshChannelPlayer(player, deadCards));
        }
        else
        {
            base.OnDragDropRelease(null);
        }

        Helper.Log("killing moving item");
        // Runs on both paths, so the moving copy never outlives its drag.
        NGUITools.Destroy(gameObject);        
    }

    public void ClearMovement()
    {
        Helper.Log("resetting on " + playingCard.name + " with moving item: " + movingItem + " is moving:" + isMoving);

        // Only a drag still in progress is cancelled. The copy's clear is run without discarding,
        // so the card stays on its channel.
        if (movingItem != null && movingItem.isMoving)
        {
            StartCoroutine(movingItem.ClearMovingObject(false));
        }
    }
}
