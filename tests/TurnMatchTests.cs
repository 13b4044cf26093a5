/*
 * Tests for the turn-based mode against the AI: each test starts the "TurnPlay" scene through
 * StartTurns and then drives frames, turns and lane cards directly. They check a whole match
 * running to GameOver, the hand-over of play and energy when a turn ends, a repeated end-turn
 * press, shield soaking and booster energy.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TurnMatchTests : MatchTest
{
	TurnPlayManager turns;

	/// <summary>
	/// Sets the mode before the scene loads, so the match manager can be cast to TurnPlayManager.
	/// </summary>
	void StartTurns()
	{
		GameManager.PLAY_MODE = GameMode.TURNBASED;
		StartMatch("TurnPlay");
		turns = (TurnPlayManager)manager;
	}

	bool MyTurn { get { return GameManager.CURRENT_PLAYER == me; } }

	[Fact]
	public void ATurnBasedMatchAgainstTheAIPlaysToAResult()
	{
		StartTurns();
		Assert.Equal("Ember", ai.screenName.text);
		int boosters = 0;

		// Each pass waits up to 60s for my turn with the button enabled, plays cards until
		// PlayACard returns null, then ends the turn; Time.time below 1500 bounds the whole match.
		while (EngineHost.ActiveScene == "TurnPlay" && Time.time < 1500f) {
			EngineHost.RunUntil(() => EngineHost.ActiveScene != "TurnPlay" || (MyTurn && turns.endTurnButton.enabled), 60f);
			EngineHost.RunFrame();
			if (EngineHost.ActiveScene != "TurnPlay") break;
			PlayerCard card;
			while ((card = Scenes.PlayACard(me)) != null)
				if (card.GetCardDefinition().GetContentType() == ContentType.Battle) boosters++;
			turns.EndTurn();
			EngineHost.RunFrames(5);
		}

		Assert.Equal("GameOver", EngineHost.ActiveScene);
		Assert.True(boosters > 0);
		Assert.True(me.GetHealth() <= 0 || ai.GetHealth() <= 0);
	}

	[Fact]
	public void EndingATurnHandsPlayAndFifteenEnergyToTheOther()
	{
		StartTurns();
		EngineHost.RunFrame();
		// Whoever holds the turn after the first frame is the one ending it; they already hold 10
		// + 15 = 25 energy, and the other side holds the starting 10.
		Player ending = GameManager.CURRENT_PLAYER, next = ending == me ? ai : me;
		Assert.Equal(250, next.GetHealth());
		Assert.Equal(10, next.GetWealth());
		Assert.Equal(10 + 15, ending.GetWealth());
		// On the AI's turn none of my hand cards may be draggable.
		if (ending == me) Scenes.PlayACard(me);
		else Assert.Empty(Scenes.Hand(me).Where(c => c.dragger.enabled));

		turns.EndTurn();
		Until(() => GameManager.CURRENT_PLAYER == next, 10f);
		EngineHost.RunFrame();

		Assert.Equal(10 + 15, next.GetWealth());
		Assert.Equal(5, Scenes.Hand(ending).Count);
		Assert.Equal(next == me, turns.endTurnButton.enabled);
		Assert.Equal(next == me ? "End Turn" : "Opponent's Turn", turns.turnLabel.text);
		Assert.Equal(next == me, Scenes.Hand(me).Any(c => c.dragger.enabled));
	}

	[Fact]
	public void ASecondPressWhileTheFirstTurnEndsIsNotTaken()
	{
		StartTurns();
		EngineHost.RunFrame();
		Assert.True(MyTurn);

		turns.EndTurn();
		// The second press happens only if the button is still enabled; either way the AI must
		// hold 25, not 40, energy.
		if (turns.endTurnButton.enabled) turns.EndTurn();
		EngineHost.RunFrames(3);

		Assert.Equal(ai, GameManager.CURRENT_PLAYER);
		Assert.Equal(10 + 15, ai.GetWealth());
	}

	[Fact]
	public void AShieldSoaksAnAttackUntilItIsSpent()
	{
		StartTurns();
		BattleChannel battle = Scenes.BattleLane();
		battle.UpdateChannel(new PlayedCardDefinition().SetCardDefinition(me.deck.FindOne("stone_shield")).SetPlayer(me).SetChannel(battle), true);

		// Expected returns are 0, then 4: the shield takes all of the first 7 and 3 of the second,
		// and the AI's side takes the full 7.
		Assert.Equal(0, battle.Attack(me, 7));
		Assert.Equal(4, battle.Attack(me, 7));
		Assert.Equal(7, battle.Attack(ai, 7));
	}

	[Fact]
	public void ABoosterGivesEnergyForItsLifespanThenLeaves()
	{
		StartTurns();
		// Forcing my turn lets UpdateCards credit the booster to me.
		GameManager.CURRENT_PLAYER = me;
		BattleChannel battle = Scenes.BattleLane();
		battle.UpdateChannel(new PlayedCardDefinition().SetCardDefinition(me.deck.FindOne("energy_well")).SetPlayer(me).SetChannel(battle), true);
		int energy = me.GetWealth();

		for (int i = 0; i < 3; i++) {
			turns.StartCoroutine(battle.UpdateCards());
			Frames(3f);
		}

		// Three passes add 3 * 5 + 2 = 17 energy, after which the booster must be gone from my
		// side of the lane.
		Assert.Equal(energy + 3 * 5 + 2, me.GetWealth());
		Assert.Empty(battle.GetChannelCards(me, true));
	}
}
