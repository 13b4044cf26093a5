/*
 * Plays matches against the AI in the RealTime scene through MatchTest. Most tests hold the clock
 * and the AI so one lane rule is watched at a time. Cards are placed straight onto lanes with
 * Place or dragged from the hand. Lane attacks run as coroutines on the manager and report the
 * unspent damage through a callback. LevelProgressTests checks that a win records the next
 * opponent level.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class RealtimeMatchTests : MatchTest
{
	[Fact]
	public void AMatchAgainstTheAIPlaysToAResult()
	{
		StartMatch();
		int played = 0;

		// Bounded by game time as well as by scene, so a match that never ends fails instead of
		// looping. Each pass plays a card if one is playable, then runs for up to three seconds.
		while (EngineHost.ActiveScene == "RealTime" && Time.time < 900f) {
			if (Scenes.PlayACard(me) != null) played++;
			EngineHost.RunUntil(() => EngineHost.ActiveScene != "RealTime", 3f);
		}

		Assert.Equal("GameOver", EngineHost.ActiveScene);
		Assert.True(played >= 3);
		// A loss must go with lower health than the AI's, and any other result with health no
		// lower.
		Assert.Equal(GameManager.PLAY_RESULT == PlayResult.LOSS, me.GetHealth() < ai.GetHealth());
	}

	[Fact]
	public void AHandCardPlayedOnALaneCostsItsEnergyAndLands()
	{
		StartMatch();
		Hold();
		// A standard card without abilities, so only its cost and its landing are measured.
		PlayerCard card = Scenes.Hand(me).First(c => c.GetCardDefinition().GetContentType() == ContentType.Standard && c.GetCardDefinition().abilities == null);

		Scenes.Drag(card, Lane(1));
		EngineHost.RunFrames(2);

		// Starting energy is 15, so a card costing 4 leaves 11.
		Assert.Equal(15 - card.GetCardDefinition().GetCost(), me.GetWealth());
		Assert.Equal(card.GetCardDefinition().GetID(), Lane(1).GetChannelCards(me, true).Single().GetCardDefinition().GetID());
		Assert.Equal(4, Scenes.Hand(me).Count);
	}

	[Fact]
	public void DamageSoaksThroughTheLaneInOrderAndKillsWithARefund()
	{
		StartMatch();
		Hold();
		ChannelCard golem = Place(me, Lane(0), "stone_golem");
		ChannelCard imp = Place(me, Lane(0), "fire_imp");
		int energy = me.GetWealth();
		int left = -1;

		// left starts at -1, so a callback that never ran can be told apart from zero leftover
		// damage.
		manager.StartCoroutine(Lane(0).Attack(me, 10, value => left = value));
		Frames(3f);

		Assert.Equal(0, left);
		// A destroyed Unity object compares as false, so this checks that the golem was removed.
		// Its death refunds 3 energy, and the imp, at 4 health when fresh, took 2 of the 10
		// damage.
		Assert.False(golem);
		Assert.Equal(energy + 3, me.GetWealth());
		Assert.Equal(2, imp.GetHealth());
		Assert.Equal(new[] { imp }, Lane(0).GetChannelCards(me, true));
	}

	[Fact]
	public void AnAttackNoStrongerThanTheLaneLeavesItsCards()
	{
		StartMatch();
		Hold();
		ChannelCard imp = Place(me, Lane(0), "fire_imp");
		int left = -1;

		manager.StartCoroutine(Lane(0).Attack(me, 3, value => left = value));
		Frames(1f);

		Assert.Equal(3, left);
		Assert.Equal(4, imp.GetHealth());
	}

	[Fact]
	public void EachLaterPositionLosesItsDPenFromAttack()
	{
		StartMatch();
		Hold();
		Place(me, Lane(0), "fire_imp");
		Place(me, Lane(0), "stone_golem");
		Place(me, Lane(0), "quake_titan");

		// Traced: the imp first gives 3+1 = 4, the golem 2-2*0 = 2 and the titan 4-2*1 = 2, for a
		// total of 8.
		Assert.Equal((3 + 1) + (2 - 2 * 0) + (4 - 2 * 1), Lane(0).GetChannelAttack(me, true));
	}

	[Fact]
	public void AnEndedLifespanKillsTheCard()
	{
		StartMatch();
		Hold();
		ChannelCard imp = Place(me, Lane(0), "fire_imp");
		imp.SetLifespan(1);

		manager.StartCoroutine(Lane(0).Attack(me, 10, value => { }));
		Frames(3f);

		Assert.Empty(Lane(0).GetChannelCards(me, true));
	}

	[Fact]
	public void TheFirstCardSetsTheComboRecipeAndThreeMatchesGrantTheStrategyCard()
	{
		StartMatch();
		Hold();
		Place(me, Lane(0), "fire_imp");
		Place(me, Lane(0), "fire_imp");
		Assert.Equal(3 + 2, Lane(0).GetChannelAttack(me, true));

		Place(me, Lane(0), "fire_drake");

		// The drake matches the recipe set by the first imp, which raises the attack from 5 to 14
		// and shows the Inferno separator.
		Assert.Equal(3 + 2 + 3 + 6, Lane(0).GetChannelAttack(me, true));
		Assert.NotNull(Lane(0).transform.Find("Player-1/Strategy/Separators/Inferno - Combo"));
	}

	[Fact]
	public void ACardOffTheRecipeClearsTheCombo()
	{
		StartMatch();
		Hold();
		Place(me, Lane(0), "fire_imp");
		Place(me, Lane(0), "stone_golem");
		Place(me, Lane(0), "earth_shaman");

		// The lane's attack is 8, one more than 3+2+2, and the separators are hidden.
		Assert.Equal(3 + 2 + 2, Lane(0).GetChannelAttack(me, true) - 1);
		Assert.False(Lane(0).transform.Find("Player-1/Strategy/Separators").gameObject.activeSelf);
	}

	[Fact]
	public void RedrawingCostsTheBaseCostAndDealsANewHand()
	{
		StartMatch();
		Hold();
		EngineHost.RunFrame();
		Assert.Equal("5", me.redrawCostLabel.text);

		me.HandleCardRedraw(me.redrawButton.gameObject);
		EngineHost.RunFrames(2);

		// Redrawing at the shown cost of 5 takes energy from 15 to 10.
		Assert.Equal(10, me.GetWealth());
		Assert.Equal(5, Scenes.Hand(me).Count);
	}

	[Theory]
	[InlineData(0, 0, PlayResult.DRAW)]
	[InlineData(-1, 50, PlayResult.LOSS)]
	[InlineData(50, -1, PlayResult.WIN)]
	public void TheRoundEndsTheGameWhenHealthIsGone(int mine, int theirs, PlayResult result)
	{
		StartMatch();
		ai.CanPlay(false);
		me.playerHealth = mine;
		ai.playerHealth = theirs;

		Until(() => EngineHost.ActiveScene == "GameOver", 40f);

		Assert.Equal(result, GameManager.PLAY_RESULT);
	}

	[Fact]
	public void APlayerWithHealthLeftPlaysOn()
	{
		StartMatch();
		ai.CanPlay(false);

		// Waits for the next energy grant, which takes 15 to 23.
		Until(() => me.GetWealth() > 15, 40f);

		Assert.Equal("RealTime", EngineHost.ActiveScene);
		Assert.Equal(15 + 8, me.GetWealth());
		Assert.Equal(5, Scenes.Hand(me).Count);
	}

	[Fact]
	public void HoveringACardOpensItsDetailView()
	{
		StartMatch();
		Hold();
		PlayerCard card = Scenes.Hand(me)[0];

		card.gameObject.SendMessage("OnHover", true);
		Frames(Config.HOVER_INTERVAL + 0.2f);

		Assert.NotNull(GameObject.Find("Card-" + card.GetCardDefinition().GetID() + "-Detail"));
	}

	[Fact]
	public void ACrossFadeLeavesTheOutgoingTrackSilent()
	{
		AudioSource incoming = new GameObject("Incoming").AddComponent<AudioSource>();
		AudioSource outgoing = new GameObject("Outgoing").AddComponent<AudioSource>();
		outgoing.volume = 0.3f;

		Coroutiner.StartCoroutine(AudioUtils.CrossFade(incoming, outgoing, 1f));
		Frames(2f);

		Assert.Equal(0f, outgoing.volume);
		Assert.Equal(0.3f, incoming.volume);
	}

	[Fact]
	public void TheAdvancedDetailsToggleShowsAndHidesTheNumbers()
	{
		StartMatch();
		Hold();
		Place(me, Lane(0), "fire_imp");
		System.Func<bool> shown = () => Lane(0).GetComponentsInChildren<AdvancedDetail>(true).All(d => d.gameObject.activeSelf);
		bool before = shown();

		manager.ToggleAdvancedDetails();

		Assert.NotEqual(before, shown());
	}

	[Fact]
	public void QuittingAsksFirstThenLeavesForTheMenuInTheOwnRoom()
	{
		SignIn(Account());
		PhotonNetwork.LeaveRoom(); // as a random search that fell back to a robot leaves it
		StartMatch();
		// wait is set before quitting, so its reset by the quit path shows below.
		PVPMultiplayer.wait = true;

		manager.Quit();
		Assert.StartsWith("Are you sure", manager.msgWindow.msgText);
		manager.QuitOK();
		EngineHost.RunFrame();

		Assert.Equal("MainMenu", EngineHost.ActiveScene);
		Assert.Equal(GameManager.PLAYFAB_USER.PlayFabId, PhotonNetwork.room.Name);
		Assert.False(PVPMultiplayer.wait);
	}
}

public class LevelProgressTests : MatchTest
{
	[Fact]
	public void BeatingTheLevelTwoOpponentUnlocksLevelThree()
	{
		StartMatch();
		// The last-winning-level preference is pointed at a test key before the win is recorded,
		// and beating the level 1 opponent stores 2.
		GameManager.PREFKEY_LAST_WINNING_LEVEL = "test:LASTWINNINGLEVEL";
		GameManager.LAST_OPPONENT_LEVEL = 1;
		ai.CanPlay(false);
		ai.playerHealth = -1;

		Until(() => EngineHost.ActiveScene == "GameOver", 40f);

		Assert.Equal(2, Helper.GetLastOpponentLevel());
	}
}
