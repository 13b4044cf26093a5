/*
 * Records one play: player, card definition, channel and played time. Its setters return the same
 * object, so they chain as PlayerCard uses them, and played time stays 0 until SetPlayedTime is
 * called.
 */
using UnityEngine;

public class PlayedCardDefinition {

	private Player player;
	private CardDefinition cardDefinition;
	private Channel channel;
	private double playedTime;

	public PlayedCardDefinition(){

	}

	public PlayedCardDefinition SetPlayer(Player p){
		player = p;
		return this;
	}

	public PlayedCardDefinition SetChannel(Channel ch){
		channel = ch;
		return this;
	}

	public PlayedCardDefinition SetCardDefinition(CardDefinition c){
		cardDefinition = c;
		return this;
	}

	public Player GetPlayer(){
		return player;
	}
	public CardDefinition GetCardDefinition(){
		return cardDefinition;
	}
	public Channel GetChannel(){
		return channel;
	}

	public double GetPlayedTime(){
		return playedTime;
	}
	
	public PlayedCardDefinition SetPlayedTime(double pt){
		playedTime = pt;
		return this;
	}

}
