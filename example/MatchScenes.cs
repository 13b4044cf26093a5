/*
 * Builds the match prefabs once and the match scenes on each load. RegisterMatch builds the two
 * detail views first, because every card prefab, lane and player takes them or a card built from
 * them. It then fills the shared static prefab fields that the collection and menu scenes also
 * read, and registers the scene builders. Each builder goes through BuildMatch, which puts the
 * manager, its timer, lane grid, sounds and quit window on the main object. The turn-based and
 * online builds then add a battle lane. The public helpers at the end find players, lanes and hand
 * cards and drag cards as a finger would.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>The match scenes (RealTime, TurnPlay) and their prefabs: players, lanes, cards and effects.</summary>
public static partial class Scenes
{
	/// <summary>
	/// Set at the end of the detail part of RegisterMatch, and null until it has run.
	/// </summary>
	public static GameObject CardDetailPrefab, StrategyDetailPrefab;
	public static GameObject PlayerPrefab, AIPrefab, LanePrefab, BattleLanePrefab, HandCardPrefab, SpecialCardPrefab, StrategyCardPrefab;

	static void RegisterMatch()
	{
		// Each prefab is named by the part after the slash: Prefabs/explosion becomes explosion
		// and Abilities/Channel Boost becomes Channel Boost. A path without a slash would throw
		// IndexOutOfRangeException.
		foreach (string path in new[] { "Prefabs/sourceindicator", "Prefabs/explosion", "Prefabs/missile", "Prefabs/ring", "Prefabs/dust", "Abilities/Channel Boost", "Abilities/Channel Bust" })
			EngineHost.Prefab(path.Split('/')[1], path);
		GameObject label = EngineHost.Prefab("Label", "Prefabs/Label");
		label.AddComponent<UILabel>();
		label.AddComponent<TweenAlpha>();
		label.AddComponent<TweenScale>();
		label.AddComponent<TweenPosition>();
		DragCopy<DiscardDragDropItem>("Abilities/Discard");
		DragCopy<MobilityDragDropItem>("Abilities/Mobility");
		// This one empty prefab is used as every effect below: the destroy and entrance effects of
		// both lane cards and the players' attack effect.
		GameObject blank = EngineHost.Prefab("Effect");

		GameObject abilityDisplay = EngineHost.Prefab("AbilityDisplay");
		AbilityDisplay display = abilityDisplay.AddComponent<AbilityDisplay>();
		display.abilityName = Label(abilityDisplay, "Name");
		display.description = Label(abilityDisplay, "Description");

		GameObject detail = EngineHost.Prefab("CardDetail");
		// The detail view has no detail view of its own to open, so null is passed.
		DetailCard detailCard = Card<DetailCard>(detail, null);
		detailCard.costText = Label(detail, "Cost");
		detailCard.cardTypeSmallText = Label(detail, "Type Small");
		detailCard.artWorkDetail = Add<UITexture>(detail, "Art Detail");
		detailCard.displayTable = Add<UITable>(detail, "Abilities");
		detailCard.abilityDisplayPrefab = abilityDisplay;
		detailCard.descriptionObject = Obj("Description", detail);
		detailCard.abilityTitleObject = Obj("Ability Title", detail);
		Add<DestroyObjectOnClick>(detail, "Close").objToDestroy = detail;

		GameObject strategyDetail = EngineHost.Prefab("StrategyDetail");
		StrategyDetailCard strategyDetailCard = Strategy<StrategyDetailCard>(strategyDetail, null);
		strategyDetailCard.attackLabel = Label(strategyDetail, "Attack");
		strategyDetailCard.healthLabel = Label(strategyDetail, "Health");
		strategyDetailCard.descLabel = Label(strategyDetail, "Desc");
		strategyDetailCard.cardTypeLabel = Label(strategyDetail, "Type");
		strategyDetailCard.iconTextureDetail = Add<UITexture>(strategyDetail, "Icon Detail");
		Add<DestroyObjectOnClick>(strategyDetail, "Close").objToDestroy = strategyDetail;
		CardDetailPrefab = detail;
		StrategyDetailPrefab = strategyDetail;

		StrategyCardPrefab = EngineHost.Prefab("StrategyCard");
		Strategy<StrategyChannelCard>(StrategyCardPrefab, strategyDetail);
		Obj("Label", StrategyCardPrefab);

		// Both hand card prefabs get the shared CardBase labels through Card. The special card
		// also gets wealth and health objects, each with a Value label.
		HandCardPrefab = HandCard<PlayerCard>("HandCard", detail).gameObject;
		BattlePlayerCard special = HandCard<BattlePlayerCard>("SpecialCard", detail);
		SpecialCardPrefab = special.gameObject;
		special.wealth = Obj("Wealth", SpecialCardPrefab);
		special.health = Obj("Health", SpecialCardPrefab);
		special.wealthValue = Label(special.wealth, "Value");
		special.healthValue = Label(special.health, "Value");

		GameObject laneCard = EngineHost.Prefab("LaneCard");
		ChannelCard channelCard = Card<ChannelCard>(laneCard, detail);
		channelCard.destroyEffect = channelCard.entranceEffect = channelCard.strongEntranceEffect = blank;
		laneCard.AddComponent<ChannelZone>();

		GameObject battleCard = EngineHost.Prefab("BattleLaneCard");
		BattleChannelCard battleChannelCard = Card<BattleChannelCard>(battleCard, detail);
		battleChannelCard.destroyEffect = battleChannelCard.entranceEffect = battleChannelCard.strongEntranceEffect = blank;
		battleChannelCard.wealth = Obj("Wealth", battleCard);
		battleChannelCard.health = Obj("Health", battleCard);
		battleChannelCard.wealthValue = Label(battleChannelCard.wealth, "Value");
		battleChannelCard.healthValue = Label(battleChannelCard.health, "Value");
		battleCard.AddComponent<ChannelZone>();

		LanePrefab = Lane("Channel", ContentType.Card, laneCard);
		BattleLanePrefab = Lane("BattleChannel", ContentType.Battle, battleCard);
		// The Player and AI prefabs differ only in the component type. Both copy HandCardPrefab
		// and SpecialCardPrefab, so those must already be set.
		PlayerPrefab = Player<Player>("Player", blank);
		AIPrefab = Player<PlayerAI>("AI", blank);

		// TurnPlay and PvPRealtime use the named builders, which call BuildMatch with their own
		// manager type and then add a battle lane.
		EngineHost.Scenes["RealTime"] = () => BuildMatch<PlayManager>();
		EngineHost.Scenes["TurnPlay"] = BuildTurnPlay;
		EngineHost.Scenes["PvPRealtime"] = BuildPvp;
		EngineHost.Scenes["Tutorial Hands-On"] = () => {
			PlayManager manager = BuildMatch<PlayManager>();
			HandsOnTutorialLoader tutorial = manager.gameObject.AddComponent<HandsOnTutorialLoader>();
			tutorial.messageLabel = Label(manager.gameObject, "Tutorial Message");
		};
		NetworkPlayer(blank);
	}

	static void DragCopy<T>(string path) where T : UIDragDropItem
	{
		GameObject copy = EngineHost.Prefab(path.Split('/')[1], path);
		copy.AddComponent<T>();
		copy.AddComponent<AudioSource>();
		Obj("Display", copy);
	}

	/// <summary>
	/// Wires the labels and sprites every CardBase uses. detail may be null, as for the detail view
	/// itself, and is stored as given.
	/// </summary>
	static T Card<T>(GameObject card, GameObject detail) where T : CardBase
	{
		T c = card.AddComponent<T>();
		c.IdText = Label(card, "Name");
		c.attackText = Label(card, "Attack");
		c.healthText = Label(card, "Health");
		c.descText = Label(card, "Desc");
		c.cardTypeText = Label(card, "Type");
		c.abilityText = Label(card, "Ability");
		c.artWork = Sprite(card, "Art");
		c.highlightSprite = Sprite(card, "Highlight");
		c.frameSprite = Sprite(card, "Frame");
		c.abilityIndicator = Sprite(card, "Ability Icon");
		c.cardDetailPrefab = detail;
		Add<AdvancedDetail>(card, "Advanced");
		return c;
	}

	/// <summary>A card in the hand: its cost, the overlay while it costs too much, and its dragger.</summary>
	static T HandCard<T>(string name, GameObject detail) where T : PlayerCard
	{
		GameObject prefab = EngineHost.Prefab(name);
		// Card runs first so the shared fields exist. The dragger then points back at the card, so
		// the card and its dragger refer to each other.
		T card = Card<T>(prefab, detail);
		card.costText = Label(prefab, "Cost");
		card.inactiveOverlay = Sprite(prefab, "Inactive");
		card.dragger = prefab.AddComponent<CardDragDropItem>();
		card.dragger.playingCard = card;
		return card;
	}

	static T Strategy<T>(GameObject card, GameObject detail) where T : StrategyCardBase
	{
		T c = card.AddComponent<T>();
		c.iconSprite = Sprite(card, "Icon");
		c.nameLabel = Label(card, "Name");
		c.cardComboDescLabel = Label(card, "Combo");
		c.strategyDetailPrefab = detail;
		return c;
	}

	/// <summary>
	/// Gives the root the same children as the PlayerDisplay object in Player&lt;T&gt;:
	/// HandCardsGrid, plus Power, Coins, Name, Progress and Redraw under Display/Sprite. None of
	/// the parts is stored in a field.
	/// </summary>
	static GameObject PlayerDisplay(string name)
	{
		GameObject display = EngineHost.Prefab(name);
		Add<UIGrid>(display, "HandCardsGrid");
		GameObject sprite = Obj("Sprite", Obj("Display", display));
		foreach (string label in new[] { "Power", "Coins", "Name" }) Label(sprite, label);
		Sprite(sprite, "Progress");
		Label(Add<UIButton>(sprite, "Redraw").gameObject, "Label");
		return display;
	}

	/// <summary>The prefab PhotonNetwork.Instantiate makes for each side of an online match.</summary>
	static void NetworkPlayer(GameObject blank)
	{
		GameObject go = EngineHost.Prefab("NetworkPlayer", "NetworkPlayer");
		PVPPlayer player = go.AddComponent<PVPPlayer>();
		player.photonView = go.AddComponent<PhotonView>();
		player.playerDisplayPrefab = PlayerDisplay("Player Display");
		player.opponentDisplayPrefab = PlayerDisplay("Opponent Display");
		player.opponentMovePositionObject = Obj("Opponent Move", go);
		player.cardPrefab = HandCardPrefab;
		player.specialCardPrefab = SpecialCardPrefab;
		player.coinTimer = go.AddComponent<Timer>();
		player.coinTimer.message = "DoCoinCheck";
		player.attackEffect = blank;
	}

	static void BuildPvp()
	{
		PVPRealtimePlayManager manager = BuildMatch<PVPRealtimePlayManager>();
		// AddChild places a copy of the battle lane prefab under the main object. Lane gave that
		// prefab a BattleChannel, which is what GetComponent finds.
		manager.battleChannel = NGUITools.AddChild(manager.gameObject, BattleLanePrefab).GetComponent<BattleChannel>();
		// quitter is set by BuildMatch, so this must follow it. Quit Cancel ends up inside the
		// hidden quit window.
		manager.quitCancelObject = Obj("Quit Cancel", manager.quitter);
	}

	static void BuildTurnPlay()
	{
		TurnPlayManager manager = BuildMatch<TurnPlayManager>();
		manager.battleChannel = NGUITools.AddChild(manager.gameObject, BattleLanePrefab).GetComponent<BattleChannel>();
		manager.endTurnButton = Add<UIButton>(manager.gameObject, "End Turn");
		manager.turnLabel = Label(manager.endTurnButton.gameObject, "Label");
	}

	static GameObject Lane(string name, ContentType type, GameObject card)
	{
		GameObject lane = EngineHost.Prefab(name);
		// Only the Battle type gets a BattleChannel. Lanes and BattleLane tell the two lane kinds
		// apart by this type.
		Channel channel = type == ContentType.Battle ? lane.AddComponent<BattleChannel>() : lane.AddComponent<Channel>();
		channel.contentType = type;
		channel.channelCardPrefab = card;
		channel.strategyChannelCardPrefab = StrategyCardPrefab;
		channel.channelZoneBackground = Add<UIWidget>(lane, "Background");
		// Each lane gets two identical zones named Player-1 and Player-2. Drag finds a zone by the
		// player object's name, so these must match the names Side looks for.
		foreach (string side in new[] { "Player-1", "Player-2" }) {
			GameObject zone = Obj(side, lane);
			zone.AddComponent<ChannelZone>().widget = channel.channelZoneBackground;
			Add<UIGrid>(zone, "Grid");
			Label(Obj("Damage", zone), "Value");
			GameObject strategy = Obj("Strategy", zone);
			Obj("Separators", strategy);
			GameObject indicators = Obj("Indicators", strategy);
			Sprite(indicators, "Position 2");
			Sprite(indicators, "Position 3");
		}
		return lane;
	}

	/// <summary>
	/// The display lies under a PlayerDisplay child, with HandCardsGrid under that. Drag depends on
	/// this depth, going up from a hand card through the grid and PlayerDisplay to the player
	/// object.
	/// </summary>
	static GameObject Player<T>(string name, GameObject blank) where T : Player
	{
		GameObject go = EngineHost.Prefab(name);
		T player = go.AddComponent<T>();
		player.cardPrefab = HandCardPrefab;
		player.specialCardPrefab = SpecialCardPrefab;
		player.coinTimer = go.AddComponent<Timer>();
		player.coinTimer.message = "DoCoinCheck";
		player.attackEffect = blank;
		GameObject display = Obj("PlayerDisplay", go);
		player.handGrid = Add<UIGrid>(display, "HandCardsGrid");
		GameObject sprite = Obj("Sprite", Obj("Display", display));
		player.powerText = Label(sprite, "Power");
		player.coinText = Label(sprite, "Coins");
		player.screenName = Label(sprite, "Name");
		player.healthOverlay = Sprite(sprite, "Progress");
		player.attackEffectPoint = player.coinText.gameObject;
		player.redrawButton = Add<UIButton>(sprite, "Redraw");
		player.redrawCostLabel = Label(player.redrawButton.gameObject, "Label");
		return go;
	}

	static AudioSource Sound(GameObject parent, string name, float length)
	{
		AudioSource source = Add<AudioSource>(parent, name);
		source.clip = new AudioClip { length = length };
		return source;
	}

	/// <summary>A match scene: the manager on Main with its timer, lanes, strategy row, sounds and windows.</summary>
	static T BuildMatch<T>() where T : PlayManager
	{
		Persistent();
		GameObject main = MainObject();
		Obj("Effects", main).AddComponent<ParticleEffects>();
		Timer timer = main.AddComponent<Timer>();
		T manager = main.AddComponent<T>();
		manager.gameTimer = timer;
		// The check compares the exact type, so only TurnPlayManager itself skips the tick
		// messages; a type derived from it would still get them.
		if (typeof(T) != typeof(TurnPlayManager)) {
			timer.message = "DoTickResolution";
			timer.warningMessage = "DoTickWarning";
		}
		manager.channelPrefab = LanePrefab;
		manager.channels = Add<UIGrid>(main, "Channels");
		manager.playerPrefab = PlayerPrefab;
		manager.aiPrefab = AIPrefab;
		manager.battleSound = Sound(main, "Battle Sound", 60f);
		manager.tickResolutionSound = Sound(main, "Tick Sound", 2f);
		manager.tickIndicatorOverlay = Sprite(main, "Tick Indicator");
		manager.bTransition = Obj("Battle Transition", main);
		manager.dTransition = Obj("Deploy Transition", main);
		manager.bTransition.SetActive(false);
		manager.dTransition.SetActive(false);
		manager.quitter = Obj("Quitter", main);
		// The message window is placed inside the quitter before the quitter is hidden, so it
		// starts hidden along with it.
		manager.msgWindow = NGUITools.AddChild(manager.quitter, MsgWindowPrefab).GetComponent<MsgWindow>();
		manager.quitter.SetActive(false);
		StrategyChannel strategies = Add<StrategyChannel>(main, "Strategies");
		strategies.player1 = Add<UIGrid>(strategies.gameObject, "Player-1 Strategies");
		strategies.player2 = Add<UIGrid>(strategies.gameObject, "Player-2 Strategies");
		strategies.strategyChannelCardPrefab = StrategyCardPrefab;
		manager.strategyChannel = strategies;
		return manager;
	}

	// ---- what the host does and reads during a match ----

	public static Player Side(int index) { return Object.FindObjectsOfType<Player>().First(p => p.name == "Player-" + index); }

	/// <summary>
	/// Leaves out the battle lane and sorts the rest by name, so the order is the same on each
	/// call, as Board's lane columns need.
	/// </summary>
	public static List<Channel> Lanes() { return Object.FindObjectsOfType<Channel>().Where(c => !(c is BattleChannel)).OrderBy(c => c.name).ToList(); }

	/// <summary>
	/// First throws InvalidOperationException when no battle lane exists.
	/// </summary>
	public static BattleChannel BattleLane() { return Object.FindObjectsOfType<BattleChannel>().First(); }

	/// <summary>The player's move: the first affordable hand card dragged onto a lane (or the battle lane) that takes it.</summary>
	public static PlayerCard PlayACard(Player player)
	{
		// Tries only cards whose dragger is enabled, in hand order. For each card, the first of
		// the player's lanes that CheckIfOnOkChannel accepts is used. Null comes back when no card
		// fits any lane.
		foreach (PlayerCard card in Hand(player).Where(c => c.dragger.enabled)) {
			Channel lane = player.channelList.FirstOrDefault(l => player.CheckIfOnOkChannel(card.GetCardDefinition(), l));
			if (lane == null) continue;
			Drag(card, lane);
			return card;
		}
		return null;
	}

	/// <summary>
	/// The true argument includes inactive cards. Cards without a definition are dropped.
	/// </summary>
	public static List<PlayerCard> Hand(Player player) { return player.handGrid.GetComponentsInChildren<PlayerCard>(true).Where(c => c.GetCardDefinition() != null).ToList(); }

	/// <summary>Drags a hand card onto the player's zone of a lane, as a finger would.</summary>
	public static void Drag(PlayerCard card, Channel lane)
	{
		card.gameObject.SendMessage("OnDragStart");
		// Three parents up from a card lying directly in the hand grid is the player object, named
		// Player-1 or Player-2, so Find returns that side's zone in the lane. hoveredObject is set
		// between the two messages so the zone is the hovered object when OnDragEnd is sent to
		// whatever the current touch records as dragged.
		UICamera.hoveredObject = lane.transform.Find(card.transform.parent.parent.parent.name).gameObject;
		UICamera.currentTouch.dragged.SendMessage("OnDragEnd");
	}

	public static string Board()
	{
		List<string> lines = new List<string>();
		// Players 1 and 2 each get one line. Lanes are joined by " | " and cards within a lane by
		// commas, each shown as id attack/health. For example, two lanes, the first holding card X
		// with 2 attack and 3 health and the second empty, give "lanes X 2/3 | ".
		foreach (int i in new[] { 1, 2 }) {
			Player p = Side(i);
			lines.Add(p.userName + ": health " + p.GetHealth() + ", energy " + p.GetWealth() + ", lanes " + string.Join(" | ", Lanes().Select(l => string.Join(",", l.GetChannelCards(p, true).Select(c => c.GetCardDefinition().GetID() + " " + c.GetAttack() + "/" + c.GetHealth())))));
		}
		return string.Join("\n", lines);
	}
}
