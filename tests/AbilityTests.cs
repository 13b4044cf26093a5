/*
 * Drives a match through MatchTest's helpers. Each test places named cards on lanes for either
 * side and advances game time with Frames. It then checks both sides' health and energy
 * (GetHealth, GetWealth) or what each lane holds. Round ends are forced by calling
 * PlayEvents.OnEndTR directly. Drags are played out by sending OnDragStart and OnDragEnd, with
 * UICamera.hoveredObject set to the drop target.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Each ability's effect, with my water deck against the AI's fire deck (Discard: the other way round).</summary>
public class AbilityTests : MatchTest
{
	void Water() { StartMatch(deck: "water", opponentDeck: "fire"); Hold(); }

	[Fact]
	public void EnteringAbilitiesChangeHealthAndEnergyAtOnce()
	{
		Water();

		Place(ai, Lane(0), "fire_drake");
		Place(me, Lane(1), "water_sprite");
		Place(ai, Lane(2), "earth_shaman");
		Place(me, Lane(2), "gale_witch");
		Frames(1.5f);

		// Expected values are written as the starting amounts, 200 health and 15 energy, with each
		// entering card's change added or taken away.
		Assert.Equal(200 - 3 + 3, me.GetHealth());
		Assert.Equal(15, me.GetWealth());
		Assert.Equal(15 + 4 - 3, ai.GetWealth());
	}

	[Fact]
	public void DelayedAbilitiesActAtEachRoundEnd()
	{
		Water();
		Place(me, Lane(0), "water_serpent");
		Place(me, Lane(1), "storm_hawk");
		Place(me, Lane(2), "sky_hunter");
		Place(me, Lane(2), "cloud_monk");
		int energy = me.GetWealth();

		// The round end is raised directly rather than played out, and the frames after it give
		// the delayed effects time to land.
		PlayEvents.OnEndTR();
		Frames(1.5f);

		Assert.Equal(202, me.GetHealth());
		Assert.Equal(energy + 2, me.GetWealth());
		Assert.Equal(198, ai.GetHealth());
		Assert.Equal(13, ai.GetWealth());
	}

	[Fact]
	public void BolsterBoostsTheOwnersOtherCardsOnTheLane()
	{
		Water();
		ChannelCard imp = Place(ai, Lane(0), "fire_imp");

		ChannelCard golem = Place(ai, Lane(0), "stone_golem");

		Assert.Equal(new[] { 4, 5 }, new[] { imp.GetAttack(), imp.GetHealth() });
		Assert.Equal(new[] { 2, 8 }, new[] { golem.GetAttack(), golem.GetHealth() });
	}

	[Fact]
	public void SubdueWeakensTheOpponentsEarlierCards()
	{
		Water();
		ChannelCard sprite = Place(me, Lane(0), "water_sprite");

		Place(ai, Lane(0), "quake_titan");

		Assert.Equal(new[] { 1, 4 }, new[] { sprite.GetAttack(), sprite.GetHealth() });
	}

	[Fact]
	public void AssaultDestroysTheOpponentsNewestEarlierCard()
	{
		Water();
		ChannelCard first = Place(me, Lane(0), "water_sprite");
		ChannelCard second = Place(me, Lane(0), "sky_hunter");

		Place(ai, Lane(0), "fire_lord");
		Frames(3f);

		Assert.Equal(new[] { first }, Lane(0).GetChannelCards(me, true));
		// A destroyed card converts to false through Object's bool operator, so this asserts the
		// card is gone even though the test still holds the reference.
		Assert.False(second);
	}

	[Fact]
	public void WipeOutClearsBothSidesOfTheLaneAtRoundEnd()
	{
		Water();
		Place(ai, Lane(0), "fire_imp");
		Place(me, Lane(0), "water_sprite");
		Place(me, Lane(0), "tide_caller");

		PlayEvents.OnEndTR();
		Frames(8f);

		Assert.Empty(Lane(0).GetChannelCards(me, true));
		Assert.Empty(Lane(0).GetChannelCards(ai, true));
		// Also checks that no ChannelCard object is left anywhere under the lane, not only that
		// the lane's own lists are empty.
		Assert.Empty(Lane(0).GetComponentsInChildren<ChannelCard>());
	}

	[Fact]
	public void MovingTakesACardToAnotherLane()
	{
		Water();
		ChannelCard rider = Place(me, Lane(0), "wind_rider");
		rider.gameObject.SendMessage("OnDragStart");
		UICamera.hoveredObject = null;
		UICamera.currentTouch.dragged.SendMessage("OnDragEnd"); // dropped back where it was
		Frames(1f);

		rider.gameObject.SendMessage("OnDragStart");
		// The drop target is the lane's Player-1 child, looked up by name.
		UICamera.hoveredObject = Lane(2).transform.Find("Player-1").gameObject;
		UICamera.currentTouch.dragged.SendMessage("OnDragEnd");
		Frames(3f);

		Assert.Empty(Lane(0).GetChannelCards(me, true));
		Assert.Equal("wind_rider", Lane(2).GetChannelCards(me, true).Single().GetCardDefinition().GetID());
	}

	[Fact]
	public void DiscardRemovesACardDraggedIntoOpenSpace()
	{
		StartMatch(deck: "fire", opponentDeck: "water");
		Hold();
		ChannelCard walker = Place(me, Lane(1), "ash_walker");
		int energy = me.GetWealth();

		walker.gameObject.SendMessage("OnDragStart");
		// A null hovered object stands for a drop onto no lane, which discards the card, and the
		// test expects 2 energy back for it.
		UICamera.hoveredObject = null;
		UICamera.currentTouch.dragged.SendMessage("OnDragEnd");
		Frames(3f);

		Assert.Empty(Lane(1).GetChannelCards(me, true));
		Assert.Equal(energy + 2, me.GetWealth());
	}
}
