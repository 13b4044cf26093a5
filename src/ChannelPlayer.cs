/*
 * Holds per-player state for one channel: the lane's cards and grid, cached attack and damage
 * totals, UI references, and the strategy combo in progress. channelCards starts empty, so
 * counting and adding work as soon as Channel registers the player.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChannelPlayer {
	public Player player;
	public int attackValue;
	public int healthValue;
	public int damageValue;
	public UILabel damageLabel;
	public UILabel attackLabel;
	public UILabel healthLabel;
	public GameObject damage;
	public UIGrid grid;
	public StrategyCardDefinition strategyCard;
	public GameObject strategyObject;
	public GameObject strategyCardObject;
	public StrategyCardDefinition allowedStrategyCard;
	public List<CardType> allowedStrategyCardList;
	public UISprite strategyHelper2;
	public UISprite strategyHelper3;

	public List<ChannelCard> channelCards = new List<ChannelCard>();
	public Dictionary<CardType, int> combination = new Dictionary<CardType, int>();
}
