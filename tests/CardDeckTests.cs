/*
 * Loads decks from their shipped definitions and checks the card and combo counts, the rebuild
 * when dealing runs past the end of the pile, and that lookups return copies.
 */
using System.Linq;
using PlayFab.Json;
using UnityEngine;
using Xunit;

public class CardDeckTests : GameTest
{
	/// <summary>
	/// Deck id 1, read from the fire resource, holds 16 cards, among them three fire_imp and a
	/// single combo.
	/// </summary>
	static CardDeck FireDeck() { return new CardDeck(new DeckDefinition(1, "Fire", "", "", "fire")); }

	[Fact]
	public void ADeckFileGivesItsCardsAndCombos()
	{
		CardDeck deck = FireDeck();

		Assert.Equal(16, deck.GetDeck().Count);
		Assert.Equal(3, deck.GetDeck().Count(c => c.GetID() == "fire_imp"));
		Assert.Equal(4, deck.GetDeck().First(c => c.GetID() == "fire_imp").GetHealth());
		Assert.Equal("Inferno - Combo", deck.strategyCards.Single().Name);
		Assert.Contains("power_up_icon_health_boost", deck.CardImageNames().Concat(new CardDeck(new DeckDefinition(2, "Water", "", "", "water")).CardImageNames()));
	}

	[Fact]
	public void ACardArrayDeckLoadsFromItsCards()
	{
		// Reuses the tutorial deck file's cards array to build a deck from a card list instead of
		// a resource name.
		JsonObject file = JsonWrapper.DeserializeObject<JsonObject>(Resources.Load<TextAsset>("Decks/tutorial/deck").text);
		JsonArray cards = (JsonArray)file["cards"];

		CardDeck deck = new CardDeck(new DeckDefinition("custom", "Mine", cards, "icon"));

		Assert.Equal(10, deck.GetDeck().Count);
		Assert.Equal("trinity", deck.strategyCards.Single().ID);
	}

	[Fact]
	public void DealingPastTheEndRebuildsThePile()
	{
		CardDeck deck = FireDeck();
		// Dealing 15 of 16 leaves one card, so the next hand of 5 must rebuild the pile; 11 left
		// afterwards means five were taken from a full 16.
		Assert.Equal(15, deck.DealHand(15).Count(c => c != null));

		var hand = deck.DealHand(5);

		Assert.Equal(5, hand.Count(c => c != null));
		Assert.Equal(11, deck.GetDeck().Count);
	}

	[Fact]
	public void FindingACardGivesACopy()
	{
		CardDeck deck = FireDeck();

		CardDefinition found = deck.FindOne("fire_drake");
		// Changing the returned card's attack must not reach the deck, whose drake still reads 5.
		found.SetAttack(99);

		Assert.Equal(5, deck.FindOne("fire_drake").GetAttack());
		Assert.Null(deck.FindOne("nothing"));
		Assert.NotSame(deck.strategyCards[0], deck.FindOneStrategy("inferno"));
	}
}
