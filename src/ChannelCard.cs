/*
 * Runs a card once it is on a channel, keeping its channel, owner, played time and a cloned
 * definition that abilities modify. Initialize plays the entry effect, subscribes the round
 * handlers and, unless told not to, calls SetupEffect on each ability; abilities such as
 * ChannelBoost push stat changes back through AddEffect. Kill unsubscribes, removes effects and
 * destroys the object after a short wait. Displayed attack and health come from the clone, while
 * name and type come from the dealt definition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChannelCard: CardBase  {

	public GameObject destroyEffect;
	public GameObject entranceEffect;
	public GameObject strongEntranceEffect;

	//This card's health has been set to zero and animate to show that.
	public GameObject dead;
	//This card's health is less than its total lifespan and animate to show that.
	public GameObject halfdead;
	//This card is still alive with its maximum health. Animating to show that.
	public GameObject undead;

	public Channel playedChannel;
	public Player player;
	private double playedTime;
	private List<Ability> effects = new List<Ability>();
	private List<Ability> dependentEffects = new List<Ability>();
	/// <summary>
	/// Replaced in Initialize by a clone of the dealt definition, so AddEffect changes land on the
	/// copy and not the shared definition.
	/// </summary>
	private CardDefinition effectedCardDefinition = new CardDefinition();

	/// <summary>
	/// Passing enableEffects as false places the card without running any ability setup.
	/// </summary>
	public virtual void Initialize(CardDefinition cardDef, Player player, Channel channel, bool enableEffects=true) {
		base.Initialize (cardDef);
		this.player = player;
		this.playedChannel = channel;
		this.effectedCardDefinition = cardDef.Clone();

		ParticleEffects.CardPlayEffect(this.gameObject, 1.5f, 0.5f, 0.3f, 0.5f);

		// Both handlers are empty but stay subscribed until Kill removes them.
		PlayEvents.startTRHandler += StartTRHandler;
		PlayEvents.endTRHandler += EndTRHandler;

		if(enableEffects){
			SetupEffects();
		}
	}


	protected override void OnGUI(){
		this.IdText.text = cardDefinition.GetName();

		this.attackText.text = effectedCardDefinition.GetAttack().ToString();
		this.healthText.text = effectedCardDefinition.GetHealth().ToString();
		this.descText.enabled = false;

		this.cardTypeText.text = Helper.GetDoubleCharDisplay(cardDefinition.GetCardType().ToString());
	}

	/// <summary>
	/// Round handlers and ability effects are removed before the wait, so Delayed and WipeOut
	/// abilities stop firing before the 0.9 second delay. After it, the effect object and then the
	/// card are destroyed.
	/// </summary>
	public override System.Collections.IEnumerator Kill(){
		GameObject newEffect = Instantiate(destroyEffect, transform.position, Quaternion.identity) as GameObject;

		PlayEvents.startTRHandler -= StartTRHandler;
		PlayEvents.endTRHandler -= EndTRHandler;
		RemoveEffects();

		yield return new WaitForSeconds(0.9f);
		NGUITools.Destroy(newEffect);
		Helper.Log("ready to destroy:" + this.name);
		NGUITools.Destroy(this.gameObject);
	}

	/// <summary>
	/// Only reports whether the owner accepts this channel; unlike PlayerCard, it plays nothing.
	/// </summary>
	public override bool PlayCardOnChannel(Channel channel){
		if(player.CheckIfOnOkChannel(cardDefinition, channel)){
			return true;
		}

		return false;
	}

	public int GetAttack(){
		return effectedCardDefinition.GetAttack();
	}
	
	public int GetDPen(){
		return effectedCardDefinition.GetDPen ();
	}

	public int GetHealth(){
		return effectedCardDefinition.GetHealth();
	}
	
	public int GetLifespan(){
		return effectedCardDefinition.GetLifespan();
	}

	/// <summary>
	/// Sets the health.
	/// </summary>
	/// <param name="health">Health.</param>
	public void SetHealth(int health){
		effectedCardDefinition.SetHealth (health);
	}

	/// <summary>
	/// Sets the lifespan.
	/// </summary>
	/// <param name="lifespan">Lifespan.</param>
	public void SetLifespan(int lifespan){		
		effectedCardDefinition.SetLifespan (lifespan);
	}

	/// <summary>
	/// Any ability list, even an empty one, counts as a used powerup for the non-opponent player.
	/// The list is copied before the loop, so a setup that changes the definition's list cannot
	/// break the enumeration.
	/// </summary>
	private void SetupEffects(){
		if(cardDefinition.abilities!=null){
			if(!player.isOpponent){
				QuestRewardDisplay.UsedPowerup();
			}
			List<Ability> abilities = new List<Ability>(this.cardDefinition.abilities);
			foreach(Ability ab in abilities){
				ab.SetupEffect(this);
			}
		}
	}
	
	/// <summary>
	/// Calls RemoveEffect for each defined ability, which unhooks the round-end ones, then lets
	/// each dependent effect update.
	/// </summary>
	private void RemoveEffects(){
		if(cardDefinition.abilities!=null){
			foreach(Ability ab in cardDefinition.abilities){
				RemoveEffect(ab);
			}
		}		
		if(dependentEffects!=null){
			foreach(Ability ab in dependentEffects){
				ab.UpdateEffect(this);
			}
		}
	}

	/// <summary>
	/// Amounts may be negative; for example, attack -2 on a card with attack 5 leaves 3.
	/// </summary>
	public void AddEffect(Ability ability){
		this.effects.Add(ability);
		
		effectedCardDefinition.SetDPen(effectedCardDefinition.GetDPen()+ability.numCards);
		effectedCardDefinition.SetAttack(effectedCardDefinition.GetAttack()+ability.attack);
		effectedCardDefinition.SetHealth(effectedCardDefinition.GetHealth()+ability.health);
		effectedCardDefinition.SetLifespan(effectedCardDefinition.GetLifespan()+ability.lifespan);
	}
	
	/// <summary>
	/// Only the list entry is removed and the ability's own RemoveEffect runs; the stat changes
	/// made in AddEffect stay.
	/// </summary>
	public void RemoveEffect(Ability ability){
		this.effects.Remove(ability);
		ability.RemoveEffect(this);
	}

	/// <summary>
	/// Copies the list as SetupEffects does; the base CheckEffect does nothing.
	/// </summary>
	public void CheckPendingEffects(){
		//if this card has not been initialized with abilities
		//return
		if(cardDefinition.abilities!=null){
			List<Ability> abilities = new List<Ability>(this.cardDefinition.abilities);
			foreach(Ability ab in abilities){
				Helper.Log(this.name + ":checking pending ability " + ab.name);
				ab.CheckEffect();
			}
		}		
	}

	public void StartTRHandler () {
		
	}
	
	public void EndTRHandler () {
	}

	/// <summary>
	/// The coroutine runs on this card, so Unity stops it if this card's object is deactivated or
	/// destroyed. deadCards may be null, as ChannelBoost passes it.
	/// </summary>
	public void RefreshChannel(Player player, List<ChannelCard> deadCards){
		Helper.Log("refreshing channel from effects");
        StartCoroutine(RefreshChannelPlayer(player, deadCards));
    }

	IEnumerator RefreshChannelPlayer(Player player, List<ChannelCard> deadCards){
		yield return StartCoroutine(playedChannel.RefreshChannelPlayer(player, deadCards));
	}

	public CardDefinition GetEffectedCardDefinition(){
		return effectedCardDefinition;
	}

	/// <summary>
	/// WipeOut compares this value and sweeps cards whose time is less than or equal to its own.
	/// </summary>
	public double PlayedTime{
		get { return playedTime;}
		set { playedTime = value;}
	}
}
