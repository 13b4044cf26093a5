/*
 * Drag handler that moves a played card to another channel. StartDragging spawns the
 * "Abilities/Mobility" prefab under the card, hands it the current touch and playingCard, and
 * starts its drag. On release, the copy finds the target channel from a ChannelCard it was dropped
 * on, or from a ChannelZone's parent. If PlayCardOnChannel accepts that channel, the copy plays a
 * sound, hides its display and re-plays the card through Player.PlayCard. The copy then clears
 * mDragging on itself and on the card's own component, and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class MobilityDragDropItem : UIDragDropItem
{
    public ChannelCard playingCard;
    private MobilityDragDropItem movingItem;

    public override void StartDragging()
    {
        // mDragging on the original blocks a second copy while one is active; ClearMovingObject
        // resets it.
        if (!mDragging)
        {
            mDragging = true;

            GameObject pfb = Resources.Load<GameObject>("Abilities/Mobility");
            GameObject go = NGUITools.AddChild(gameObject, pfb);

            UICamera.currentTouch.pressed = go;
            UICamera.currentTouch.dragged = go;

            movingItem = go.GetComponent<MobilityDragDropItem>();
            movingItem.playingCard = playingCard;
            movingItem.Start();
            movingItem.mDragging = true;
            movingItem.OnDragDropStart();
        }
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        if (surface != null)
        {
            ChannelCard chCard = surface.GetComponent<ChannelCard>();

            if (chCard != null)
            {
                Channel channel = chCard.playedChannel;

                // PlayCardOnChannel acts as the gate, and a refused drop falls through to the
                // cancel path below.
                if (playingCard.PlayCardOnChannel(channel))
                {
                    StartCoroutine(ClearMovingObject(true, channel));
                    return;
                }
            }
            else
            {
                ChannelZone chZone = surface.GetComponent<ChannelZone>();

                if (chZone != null)
                {
                    // The Channel is read from the zone's direct parent transform.
                    Channel channel = surface.transform.parent.GetComponent<Channel>();

                    if (playingCard.PlayCardOnChannel(channel))
                    {
                        StartCoroutine(ClearMovingObject(true, channel));
                        return;
                    }
                }
            }
        }

        StartCoroutine(ClearMovingObject(false, null));
    }

    private IEnumerator ClearMovingObject(bool exchangeCard, Channel channel)
    {
        if (exchangeCard)
        {
            GetComponent<AudioSource>().Play();
            yield return new WaitForSeconds(0.1f);
            Transform ui = gameObject.transform.Find("Display");
            ui.gameObject.SetActive(false);

            ExchangeCard(channel);
        }

        mDragging = false;
        // Resets the original card's flag so it can start another drag.
        playingCard.GetComponent<MobilityDragDropItem>().mDragging = false;
        NGUITools.Destroy(gameObject);
    }

    /// <summary>
    /// Cancels only a drag still in progress, leaving the card on its current channel.
    /// </summary>
    public void ClearMovement()
    {
        if (movingItem != null && movingItem.mDragging)
        {
            StartCoroutine(movingItem.ClearMovingObject(false, null));
        }
    }

    private void ExchangeCard(Channel channel)
    {
        // Builds a play record from the card's effected definition, its owner and the target
        // channel, and PlayCard receives it together with the existing card.
        PlayedCardDefinition playedCard = new PlayedCardDefinition().SetCardDefinition(playingCard.GetEffectedCardDefinition()).SetPlayer(playingCard.player).SetChannel(channel);
        playingCard.player.PlayCard(playingCard, playedCard);            
    }
}
