/*
 * Defines card abilities that raise or cut a player's health or energy, strengthen the owner's
 * other cards on a channel, or clear a channel, all built on the abstract Ability base. A
 * ChannelCard passes itself to SetupEffect, which stores it in channelCard. The six kinds that act
 * on a player also pick a display sprite as targetObject. AmplifyHealth, AmplifyWealth and
 * ChannelBoost run EnableEffect at once and spend isAllowed so they act once. The Delayed kinds
 * and WipeOut instead hook EnableEffect onto PlayEvents.endTRHandler, so it runs at each round end
 * until RemoveEffect unhooks it. The public amount fields start at zero and drive both the effect
 * and the Description text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DelayedAmplifyHealth : Ability {

	/// <summary>
	/// Every amount starts at zero, so until attack is assigned after construction this ability
	/// adds zero health each round. The description keeps a %%ATTACK%% placeholder that Description
	/// fills on each read.
	/// </summary>
	public DelayedAmplifyHealth(){
		name = "Delayed Health Boost";
		isAllowed = true;
		targetType = TargetType.Opponent;
		
		cost = 0;
		lifespan = 0;
		numCards = 0;
		attack = 0;
		health = 0;
		description = "[37BEE5FF]The player gets a [-][69ff00]boost of %%ATTACK%%[-] [37BEE5FF]health at the end of every battle round for as long as this card stays on the battlefield[-]";
	}
	public override string IconName{
		get{
			return "power_up_icon_delayed_health_boost";
		}
	}

	/// <summary>
	/// Fills the placeholder from the current attack on every read and leaves the stored text
	/// untouched, so a later change to attack shows up. For example, attack 4 reads as "boost of
	/// 4".
	/// </summary>
	public override string Description{
		get{
			return description.Replace("%%ATTACK%%", attack.ToString());
		}
	}

	/// <summary>
	/// Targets the owner's own display: Player-1 when the owning player is not the opponent,
	/// Player-2 otherwise. It then hooks EnableEffect onto the round-end event so the boost repeats
	/// every round.
	/// </summary>
	public override void SetupEffect(ChannelCard channelCard){
		if(!channelCard.player.isOpponent){
			targetObject = GameObject.Find("Player-1/PlayerDisplay/Display/Sprite");
		}else{
			targetObject = GameObject.Find("Player-2/PlayerDisplay/Display/Sprite");
		}
		this.channelCard = channelCard;
		// Each call adds a separate subscription, and each RemoveEffect call takes off one.
		PlayEvents.endTRHandler +=  EnableEffect;
	}
	public override void RemoveEffect(ChannelCard channelCard){
		// Unhooking first stops further round-end boosts. This is reached through
		// ChannelCard.RemoveEffects when the card is killed.
		PlayEvents.endTRHandler -=  EnableEffect;
		DisableEffect();
	}

	/// <summary>
	/// Has no isAllowed check, so it repeats at every round end for as long as the subscription
	/// lasts. The amount is shown as floating text on the chosen display sprite.
	/// </summary>
	protected override void EnableEffect(){

		Helper.Log("init effect " + name + " on " + channelCard.name + " for " + channelCard.player.name + ":" + channelCard.playedChannel.name + " - " + isAllowed);
		ParticleEffects.TimedTextEffect(targetObject, 1f, "+" + attack.ToString());
		// Health is raised by passing the negated attack; for example, attack 3 calls
		// ReduceHealth(-3).
		channelCard.player.ReduceHealth(-attack);
	}

	protected override void DisableEffect(){

	}
}

[Serializable]
public class DelayedAmplifyWealth : Ability {
	
	public DelayedAmplifyWealth(){
		name = "Delayed Energy Boost";
		isAllowed = true;
		targetType = TargetType.Opponent;
		
		cost = 0;
		lifespan = 0;
		numCards = 0;
		attack = 0;
		health = 0;
		description = "[37BEE5FF]The player gets a [-][69ff00]boost of %%COST%%[-] [37BEE5FF]energy at the end of every battle round for as long as this card stays on the battlefield[-]";
	}
	public override string IconName{
		get{
			return "power_up_icon_delayed_energy_boost";
		}
	}
	
	/// <summary>
	/// This energy kind fills %%COST%% from cost, so its amount comes from cost rather than attack.
	/// </summary>
	public override string Description{
		get{
			return description.Replace("%%COST%%", cost.ToString());
		}
	}
	
	public override void SetupEffect(ChannelCard channelCard){
		if(!channelCard.player.isOpponent){
			targetObject = GameObject.Find("Player-1/PlayerDisplay/Display/Sprite");
		}else{
			targetObject = GameObject.Find("Player-2/PlayerDisplay/Display/Sprite");
		}
		this.channelCard = channelCard;
		PlayEvents.endTRHandler +=  EnableEffect;
	}
	public override void RemoveEffect(ChannelCard channelCard){
		PlayEvents.endTRHandler -=  EnableEffect;
		DisableEffect();
	}
	
	/// <summary>
	/// Adds cost to the owner's wealth at each round end; for example, cost 2 gives +2 per round
	/// while subscribed.
	/// </summary>
	protected override void EnableEffect(){
		
		Helper.Log("init effect " + name + " on " + channelCard.name + " for " + channelCard.player.name + ":" + channelCard.playedChannel.name + " - " + isAllowed);
		ParticleEffects.TimedTextEffect(targetObject, 1f, "+" + cost.ToString());
		channelCard.player.AddToWealth(cost);
	}
	
	protected override void DisableEffect(){
		
	}
}

[Serializable]
public class DelayedShrinkHealth : Ability {
	
	public DelayedShrinkHealth(){
		name = "Lethal";
		isAllowed = true;
		targetType = TargetType.Opponent;
		
		cost = 0;
		lifespan = 0;
		numCards = 0;
		attack = 0;
		health = 0;
		description = "[37BEE5FF]The opponent is dealt a [-][ff0000]damage of %%ATTACK%%[-] [37BEE5FF]at the end of every battle round for as long as this card stays on the battlefield[-]";
	}
	public override string IconName{
		get{
			return "power_up_icon_lethal";
		}
	}
	
	public override string Description{
		get{
			return description.Replace("%%ATTACK%%", attack.ToString());
		}
	}
	
	/// <summary>
	/// The sprite choice is the reverse of the boosting kinds: Player-1 when the owner is the
	/// opponent, Player-2 otherwise. The missile therefore flies from this card toward the other
	/// side's display.
	/// </summary>
	public override void SetupEffect(ChannelCard channelCard){
		if(channelCard.player.isOpponent){
			targetObject = GameObject.Find("Player-1/PlayerDisplay/Display/Sprite");
		}else{
			targetObject = GameObject.Find("Player-2/PlayerDisplay/Display/Sprite");
		}
		this.channelCard = channelCard;
		PlayEvents.endTRHandler +=  EnableEffect;
	}
	public override void RemoveEffect(ChannelCard channelCard){
		PlayEvents.endTRHandler -=  EnableEffect;
		DisableEffect();
	}
	
	protected override void EnableEffect(){
		
		Helper.Log("init effect " + name + " on " + channelCard.name + " for " + channelCard.player.name + ":" + channelCard.playedChannel.name + " - " + isAllowed);
		ParticleEffects.MissileEffect(channelCard.gameObject, targetObject, true, 0.3f, 0.5f, 0.4f, 0f, null);
		// Damage goes through the played channel's AttackPlayer with the owner and attack, once
		// per round end.
		channelCard.playedChannel.AttackPlayer(channelCard.player, false, attack);
	}
	
	protected override void DisableEffect(){
		
	}
}

[Serializable]
public class DelayedShrinkWealth : Ability {
	
	public DelayedShrinkWealth(){
		name = "Delayed Energy Punch";
		isAllowed = true;
		targetType = TargetType.Opponent;
		
		cost = 0;
		lifespan = 0;
		numCards = 0;
		attack = 0;
		health = 0;
		description = "[37BEE5FF]The opponent is dealt a [-][ff0000]damage of %%COST%%[-] [37BEE5FF]energy at the end of every battle round for as long as this card stays on the battlefield[-]";
	}
	public override string IconName{
		get{
			return "power_up_icon_delayed_energy_punch";
		}
	}
	
	public override string Description{
		get{
			return description.Replace("%%COST%%", cost.ToString());
		}
	}
	
	public override void SetupEffect(ChannelCard channelCard){
		if(channelCard.player.isOpponent){
			targetObject = GameObject.Find("Player-1/PlayerDisplay/Display/Sprite");
		}else{
			targetObject = GameObject.Find("Player-2/PlayerDisplay/Display/Sprite");
		}
		this.channelCard = channelCard;
		PlayEvents.endTRHandler +=  EnableEffect;
	}
	public override void RemoveEffect(ChannelCard channelCard){
		PlayEvents.endTRHandler -=  EnableEffect;
		DisableEffect();
	}
	
	protected override void EnableEffect(){
		
		Helper.Log("init effect " + name + " on " + channelCard.name + " for " + channelCard.player.name + ":" + channelCard.playedChannel.name + " - " + isAllowed);
		// Same missile as the health version, but it carries the cost as its text.
		ParticleEffects.MissileEffect(channelCard.gameObject, targetObject, true, 0.3f, 0.5f, 0.4f, 1f, cost.ToString());
		// The energy cut is routed through the channel's WealthCutPlayer with the owner and cost,
		// once per round end.
		channelCard.playedChannel.WealthCutPlayer(channelCard.player, false, cost);
	}
	
	protected override void DisableEffect(){
		
	}
}

/// <summary>
/// Hooks onto the round end like the Delayed kinds, but the sweep runs only once, because the first
/// round end spends isAllowed; later round ends only log. Description and DisableEffect come from
/// ChannelBoost, and Replace finds no placeholders in this text, so it reads unchanged.
/// </summary>
[Serializable]
public class WipeOut : ChannelBoost {
	
	/// <summary>
	/// Keys of cards already swept, built as definition ID, a dash and played time. The ContainsKey
	/// check keeps Add from throwing on a repeated key. Two cards with the same definition and the
	/// same played time share one key, so only the first of them is swept.
	/// </summary>
	private Dictionary<string,double> affectedCards = new Dictionary<string,double>();
	public WipeOut(){
		name = "WipeOut";
		isAllowed = true;
		targetType = TargetType.Self;
		
		cost = 0;
		lifespan = 0;
		numCards = 0;
		attack = 0;
		health = 0;
		description = "[37BEE5FF]All the cards on this channel will be wiped out at the end of the battle round";
	}
	public override string IconName{
		get{
			return "power_up_icon_assault";
		}
	}
	
	/// <summary>
	/// Unlike ChannelBoost, nothing happens when the card is played; the sweep waits for the
	/// round-end event.
	/// </summary>
	public override void SetupEffect(ChannelCard channelCard){
		this.channelCard = channelCard;
		PlayEvents.endTRHandler +=  EnableEffect;
	}
	
	protected override void EnableEffect(){
		Helper.Log("check effect " + name + " on " + channelCard.name + " for " + channelCard.player.name + ":" + channelCard.playedChannel.name + " - " + isAllowed);
		if(isAllowed){
			isAllowed=false;
			// Gathers the channel's cards for both flag values, the false list first, so every
			// card there is a candidate whoever owns it.
			List<ChannelCard> opponentCards = channelCard.playedChannel.GetChannelCards(channelCard.player, false);
			List<ChannelCard> ownerCards = channelCard.playedChannel.GetChannelCards(channelCard.player, true);
			List<ChannelCard> allCards = new List<ChannelCard>(opponentCards);
			allCards.AddRange(ownerCards);
			if (allCards != null){
				List<ChannelCard> killCards = new List<ChannelCard>();

				string key;
				bool cardsWiped = false;
				foreach (ChannelCard cc in allCards)
				{
					key = cc.GetCardDefinition().GetID() +"-"+cc.PlayedTime;
					Helper.Log(channelCard.PlayedTime + " checking against: " + cc.name + " played at " + cc.PlayedTime + " key: " + key);
					// A card is swept only if it is not already keyed and was played no later than
					// this card. For example, with this card at 12.5, cards at 10.0 and 12.5 (this
					// card itself) are swept, and one at 14.0 stays.
					if(!affectedCards.ContainsKey(key) && (channelCard.PlayedTime >= cc.PlayedTime)){
						Helper.Log(channelCard.PlayedTime + " affecting " + cc.name + " played at " + cc.PlayedTime);
						ParticleEffects.MissileEffect(channelCard.gameObject, cc.gameObject, true, 0.3f, 0.5f, 0.4f, 0f, null);
						killCards.Add(cc);
						affectedCards.Add(key, cc.PlayedTime);
						cardsWiped=true;
					}
				}
				if(cardsWiped){
					// Each side's lane is refreshed with its own wiped cards; the channel runs both,
					// since this card is among them.
					Player opponent = channelCard.playedChannel.GetOpponent(channelCard);
					Channel channel = channelCard.playedChannel;
					// When only one side lost cards, the other side's refresh still runs, with an
					// empty list.
					channel.StartCoroutine(channel.RefreshChannelPlayer(opponent, killCards.FindAll(cc => cc.player == opponent)));
					channel.StartCoroutine(channel.RefreshChannelPlayer(channelCard.player, killCards.FindAll(cc => cc.player != opponent)));
				}
				Helper.Log("End EnableEffect with " + killCards.Count + " cards to clear");

			}

		}
	}
	
	public override void RemoveEffect(ChannelCard channelCard){
		PlayEvents.endTRHandler -= EnableEffect;
		DisableEffect();
	}
}

[Serializable]
public class AmplifyHealth : Ability {

	public AmplifyHealth(){
		name = "Amplify Health";
		isAllowed = true;
		targetType = TargetType.Opponent;

		cost = 0;
		lifespan = 0;
		numCards = 0;
		attack = 0;
		health = 0;
		description = "[37BEE5FF]The player gets a [-][69ff00]boost of %%ATTACK%%[-] [37BEE5FF]health when this card enters the battlefield[-]";
	}

	public override string IconName{
		get{
			return "power_up_icon_health_boost";
		}
	}

	public override string Description{
		get{
			return description.Replace("%%ATTACK%%", attack.ToString());
		}
	}
	
	/// <summary>
	/// Acts at once instead of subscribing to the round end, which is why RemoveEffect has nothing
	/// to undo.
	/// </summary>
	public override void SetupEffect(ChannelCard channelCard){
		if(!channelCard.player.isOpponent){
			targetObject = GameObject.Find("Player-1/PlayerDisplay/Display/Sprite");
		}else{
			targetObject = GameObject.Find("Player-2/PlayerDisplay/Display/Sprite");
		}
		this.channelCard = channelCard;
		EnableEffect();
	}
	public override void RemoveEffect(ChannelCard card){

	}

	protected override void EnableEffect(){

		Helper.Log("init effect " + name + " on " + channelCard.name + " for " + channelCard.player.name + ":" + channelCard.playedChannel.name + " - " + isAllowed);
		// isAllowed is cleared before acting, so the health lands once per Ability instance; a
		// second SetupEffect on the same instance only logs.
		if(isAllowed){
			isAllowed = false;
			ParticleEffects.TimedTextEffect(targetObject, 1f, "+" + attack.ToString());
			channelCard.player.ReduceHealth(-attack);
		}
	}

	protected override void DisableEffect(){

	}
}

[Serializable]
public class AmplifyWealth : Ability {
	
	public AmplifyWealth(){
		name = "Energy Boost";
		isAllowed = true;
		targetType = TargetType.Opponent;
		
		cost = 0;
		lifespan = 0;
		numCards = 0;
		attack = 0;
		health = 0;
		description = "[37BEE5FF]The player gets a [-][69ff00]boost of %%COST%%[-] [37BEE5FF]energy when this card enters the battlefield[-]";
	}
	
	public override string IconName{
		get{
			return "power_up_icon_energy_boost";
		}
	}
	
	public override string Description{
		get{
			return description.Replace("%%COST%%", cost.ToString());
		}
	}
	
	public override void SetupEffect(ChannelCard channelCard){
		if(!channelCard.player.isOpponent){
			targetObject = GameObject.Find("Player-1/PlayerDisplay/Display/Sprite");
			
		}else{
			targetObject = GameObject.Find("Player-2/PlayerDisplay/Display/Sprite");
		}
		this.channelCard = channelCard;
		EnableEffect();
	}
	public override void RemoveEffect(ChannelCard card){
		
	}
	
	protected override void EnableEffect(){
		
		Helper.Log("init effect " + name + " on " + channelCard.name + " for " + channelCard.player.name + ":" + channelCard.playedChannel.name + " - " + isAllowed);
		// Same one-shot guard as AmplifyHealth, but cost is the energy added; for example, cost 5
		// gives +5 once.
		if(isAllowed){
			isAllowed = false;
			ParticleEffects.TimedTextEffect(targetObject, 1f, "+" + cost.ToString());
			channelCard.player.AddToWealth(cost);

		}
	}
	
	protected override void DisableEffect(){
		
	}
}

[Serializable]
public class ChannelBoost : Ability {

	public ChannelBoost(){
		name = "Bolster";
		isAllowed = true;
		targetType = TargetType.Self;

		cost = 0;
		lifespan = 0;
		numCards = 0;
		attack = 0;
		health = 0;
		description = "[37BEE5FF]All your cards on the channel this card is played to get [-][69ff00]%%ATTACK%%[-]%%SEPARATOR%%[69ff00]%%HEALTH%%[-]";
	}
	public override string IconName{
		get{
			return "power_up_icon_bolster";
		}
	}
	
	/// <summary>
	/// Each Replace writes back into description, so the placeholders are filled on the first read
	/// and later reads return that same text even if attack or health change. For example, attack
	/// -1 with health 3 gives "an attack loss of 1", the " and " separator, then "a defense boost
	/// of 3". Attack 2 with health 0 gives only "an attack boost of 2".
	/// </summary>
	public override string Description{
		get{
			if(attack>0){
				description = description.Replace("%%ATTACK%%","an attack boost of " + attack);
		    }else if(attack<0){
				description = description.Replace("%%ATTACK%%","an attack loss of " + (-attack));
			}else {
				description = description.Replace("%%ATTACK%%",string.Empty);
			}

			// The separator appears only when both amounts are nonzero; in every other case the
			// else branch blanks it.
			if(attack!=0 && health!=0){
				description = description.Replace("%%SEPARATOR%%","[37BEE5FF] and [-]");
			}else if(attack==0 || health==0){
				description = description.Replace("%%SEPARATOR%%",string.Empty);
			}

			if(health>0){
				description = description.Replace("%%HEALTH%%","a defense boost of " + health);
			}else if(health<0){
				description = description.Replace("%%HEALTH%%","a defense loss of " + (-health));
			}else {
				description = description.Replace("%%HEALTH%%",string.Empty);
			}
			return description;
		}
	}
	
	public override void SetupEffect(ChannelCard channelCard){
		this.channelCard = channelCard;
		EnableEffect();
	}
	public override void RemoveEffect(ChannelCard channelCard){

	}

	/// <summary>
	/// One-shot: spends isAllowed, then applies this ability to each card GetChannelCards returns
	/// for the owner with true, skipping this card by Equals.
	/// </summary>
	protected override void EnableEffect(){
		
		Helper.Log("init effect " + name + " on " + channelCard.name + " for " + channelCard.player.name + ":" + channelCard.playedChannel.name + " - " + isAllowed);
		if(isAllowed){
			isAllowed=false;
			List<ChannelCard> targetCards = channelCard.playedChannel.GetChannelCards(channelCard.player, true);
			if (targetCards != null){
				GameObject boostParticle = Resources.Load<GameObject>("Abilities/Channel Boost");
				foreach (ChannelCard cc in targetCards)
				{
					if (!this.channelCard.Equals(cc)){
						Helper.Log("affecting " + cc.name);
						ParticleEffects.SourceIndicatorEffect(channelCard.gameObject, cc.gameObject, 0.2f, 0f, 2, "+"+attack.ToString());
						// AddEffect adds this ability's numCards, attack, health and lifespan to
						// that card's modified stats; for example, attack 2 and health 1 turn a
						// 3/4 card into 5/5.
						cc.AddEffect(this);
					}
				}
				// The channel refresh runs once after all cards are changed, with no dead cards.
				channelCard.RefreshChannel(channelCard.player, null);
			}
		}
	}

	protected override void DisableEffect(){
		
	}
}

/// <summary>
/// Base of every card ability. The played card and the effect target are left out of a card's
/// deep clone.
/// </summary>
[Serializable]
public abstract class Ability {
	public string name;
	protected string description;
	/// <summary>
	/// Spent by the one-shot kinds and WipeOut so EnableEffect acts once per instance; the Delayed
	/// kinds read it only in their log lines.
	/// </summary>
	protected bool isAllowed;
	protected TargetType targetType;
	/// <summary>
	/// Amounts read by the effects: the health kinds use attack and the energy kinds use cost.
	/// AddEffect adds numCards, attack, health and lifespan to a card's modified stats.
	/// </summary>
	public int cost;
	public int lifespan;
	public int numCards;
	public int attack;
	public int health;

	/// <summary>
	/// Both are set in SetupEffect and read by EnableEffect, so EnableEffect must not run before
	/// SetupEffect.
	/// </summary>
	[NonSerialized]
	protected GameObject targetObject;
	[NonSerialized]
	protected ChannelCard channelCard;

	protected Ability() {
	}

	public virtual string Name { get { return name; } }
	public abstract string Description { get; }
	public abstract string IconName { get; }

	public abstract void SetupEffect(ChannelCard channelCard);
	public abstract void RemoveEffect(ChannelCard channelCard);
	/// <summary>
	/// These default to no-ops, and no kind here overrides UpdateEffect or CheckEffect. ChannelCard
	/// calls UpdateEffect on its dependent effects when removing effects, and calls CheckEffect
	/// from CheckPendingEffects.
	/// </summary>
	public virtual void UpdateEffect(ChannelCard channelCard) {
	}
	public virtual void CheckEffect() {
	}

	protected abstract void EnableEffect();
	protected abstract void DisableEffect();
}
