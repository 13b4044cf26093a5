/*
 * Shows a card in the player's hand and greys it out when wealth is below its cost. When a drop
 * lands on an accepted channel, it builds a PlayedCardDefinition and hands it to the owning
 * player.
 */
using UnityEngine;

public class PlayerCard: CardBase {
	
	
	public UILabel costText;
	public UISprite inactiveOverlay;
	public CardDragDropItem dragger;
	private Player player;

	public bool isPlayableForTutorial;
	
	/// <summary>
	/// The owner and the overlay sprite are set before base.Initialize runs.
	/// </summary>
	public virtual void Initialize(CardDefinition cardDef, Player player) {
		this.player = player;
		inactiveOverlay.spriteName = "frame_" + GameManager.CARDTYPE_DISPLAY_MAPPING[cardDef.GetCardType()] + "_inactive";
		base.Initialize (cardDef);

	}

	protected override void OnGUI(){
		if(cardDefinition!=null){
			this.IdText.text = cardDefinition.GetName();
			this.costText.text = cardDefinition.GetCost().ToString();
			
			this.attackText.text = cardDefinition.GetAttack().ToString();
			this.healthText.text = cardDefinition.GetHealth().ToString();
			this.cardTypeText.text = Helper.GetDoubleCharDisplay(cardDefinition.GetCardType().ToString());
		}
	}

	/// <summary>
	/// The overlay stays active and only its alpha changes. Cost 3 with wealth 3 hides it and
	/// enables dragging; with wealth 2 it shows, any drag in progress is stopped and dragging is
	/// disabled. Without a dragger, the overlay is left active as it was.
	/// </summary>
	public void CheckIfPlayable(int playerWealth){
		inactiveOverlay.gameObject.SetActive(true);
		if(dragger!=null){
			if(cardDefinition.GetCost()<=playerWealth){
				dragger.enabled = true;
				inactiveOverlay.alpha = 0;
			}else{
				dragger.ClearMovement();
				dragger.enabled = false;
				inactiveOverlay.alpha = 1;
				
			}
		}
	}

	public override bool PlayCardOnChannel(Channel channel){
		bool result = false;
		// Tutorial mode skips the owner's channel rule, needs both the card and the channel marked
		// playable, and reports the move upward by name.
		if(GameManager.PLAY_MODE == GameMode.TUTORIAL){
			if(this.isPlayableForTutorial && channel.isPlayableForTutorial){
				result =true;
				SendMessageUpwards("ValidatePlayerMove", this.name);
			}
		}else{
			if(player.CheckIfOnOkChannel(cardDefinition, channel)){
				result = true;
			}
		}
		
		if(result==true){
			// Time.time supplies the played time in seconds since the game started.
			PlayedCardDefinition pDef = new PlayedCardDefinition()
				.SetCardDefinition(cardDefinition)
					.SetPlayer(player)
						.SetPlayedTime(Time.time)
				.SetChannel(channel);

			player.PlayCard(this, pDef);
			
		}
		return result;
	}

}
