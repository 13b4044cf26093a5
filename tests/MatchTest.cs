using System.Linq;
using UnityEngine;

/// <summary>A match scene started the way PlaySelection starts it, with the chosen decks.</summary>
public abstract class MatchTest : GameTest
{
	protected PlayManager manager;
	protected Player me, ai;

	protected void StartMatch(string scene = "RealTime", string deck = "fire", string opponentDeck = "fire")
	{
		Random.InitState(7);
		Scenes.PhotonManager(true);
		GameManager.SCREENNAME = "Ann";
		GameManager.PLAYERDECKDEFINITION = new DeckDefinition(1, "Mine", "", "", deck);
		GameManager.OPPONENT = new PlayerDef("ai", "Ember", 2, 1f, null, new DeckDefinition(2, "Theirs", "", "", opponentDeck));
		EngineHost.LoadScene(scene);
		EngineHost.RunFrame();
		manager = Find<PlayManager>();
		me = Scenes.Side(1);
		ai = Scenes.Side(2);
	}

	/// <summary>Stops the clock and the AI so a rule can be watched on its own.</summary>
	protected void Hold()
	{
		manager.gameTimer.pause = true;
		ai.CanPlay(false);
	}

	protected ChannelCard Place(Player player, Channel lane, string cardId)
	{
		lane.UpdateChannel(new PlayedCardDefinition().SetCardDefinition(player.deck.FindOne(cardId)).SetPlayer(player).SetChannel(lane).SetPlayedTime(Time.time), true);
		EngineHost.RunFrames(2);
		return lane.GetChannelCards(player, true).Last();
	}

	protected Channel Lane(int index) { return Scenes.Lanes()[index]; }
}
