using UnityEngine;

/// <summary>
/// Drag item for a card in hand; a drop only counts when the card accepts the channel it lands on,
/// otherwise NGUI's default release runs.
/// </summary>
public class CardDragDropItem : UIDragDropItem{
	public CardBase playingCard;

	
	protected virtual void OnDragStart(){

		//if there is no current drag on the screen and 
		//this is the first card being dragged
		Debug.Log("drag count: " + draggedItems.Count);
		if (draggedItems.Count == 0)
		{
			base.OnDragStart();
		}
	}


	/// <summary>
	/// A drop on a channel card uses that card's channel; a drop on a channel zone uses the channel
	/// on the zone's parent. Any other surface, or a refused play, falls through to the plain
	/// release.
	/// </summary>
	protected override void OnDragDropRelease (GameObject surface)
	{
		if(surface!=null){
			ChannelCard cc = surface.GetComponent<ChannelCard>();
			if(cc!=null){
				//if the drag and drop surface is a channel card of the correct channel.
				//check if the player can play the card to this channel
				Channel c = cc.playedChannel;
				if (playingCard.PlayCardOnChannel(c))
				{
					OnDragDropEnd();
					return;
				}
			}else{
				ChannelZone cz = surface.gameObject.GetComponent<ChannelZone>();
				if(cz!=null){
					Channel c = surface.transform.parent.GetComponent<Channel>();
					if (playingCard.PlayCardOnChannel(c))
					{
						OnDragDropEnd();
						return;
					}
				}
			}
		}
		
		// Passing null makes the base release treat the drop as landing on no surface.
		base.OnDragDropRelease(null);
		
	}

	public void ClearMovement(){
		if(mDragging){
			Helper.Log("clearing movement");
			StopDragging(null);
		}
	}


}
