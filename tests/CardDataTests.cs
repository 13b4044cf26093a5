/*
 * Builds card JSON by hand, passes it through Helper.DeserializeCard and checks the standard,
 * strategy and booster definitions that come back, along with abilities parsed from a serialized
 * list. Each test parses a JSON literal through Data, sometimes replaces the abilities field with
 * a serialized string, and reads the card back through its accessors.
 */
using System.Linq;
using PlayFab.Json;
using Xunit;

public class CardDataTests : GameTest
{
	/// <summary>
	/// The result is cast to JsonObject, so a literal that parses to an array or a scalar would
	/// throw InvalidCastException.
	/// </summary>
	static JsonObject Data(string json) { return (JsonObject)JsonWrapper.DeserializeObject(json); }

	[Fact]
	public void AStandardCardKeepsEveryStat()
	{
		// In C# the description literal holds backslash-escaped quotes, and the assertion below
		// expects them as plain quotes; the final argument 2 comes back as card.Count.
		var card = Helper.DeserializeCard("imp", "An \\\"imp\\\"", Data("{\"contentType\":0,\"baseName\":\"Imp\",\"subTitle\":\"Small\",\"cardType\":1,\"cost\":2,\"attack\":3,\"health\":4,\"dPen\":1,\"lifespan\":5,\"imageName\":\"imp\",\"rarity\":2,\"series\":\"Origins\"}"), 2);
		CardDefinition def = card.standardCard;

		Assert.False(card.IsStrategyCard);
		Assert.Equal(2, card.Count);
		// The name joins baseName and subTitle with " - ", so Imp and Small give "Imp - Small".
		Assert.Equal("Imp - Small", def.GetName());
		Assert.Equal("An \"imp\"", def.GetDescription());
		Assert.Equal(new[] { 2, 3, 4, 1, 5 }, new[] { def.GetCost(), def.GetAttack(), def.GetHealth(), def.GetDPen(), def.GetLifespan() });
		// Numeric fields read back as enums: cardType 1 becomes Fire and rarity 2 becomes
		// Legendary.
		Assert.Equal(CardType.Fire, def.GetCardType());
		Assert.Equal(Rarity.Legendary, def.GetRarity());
		Assert.Null(def.abilities);
	}

	[Fact]
	public void AComboCardKeepsItsCombinations()
	{
		// contentType 1 makes a strategy card, and each object in cardCombinations maps card type
		// numbers, given as string keys, to counts.
		var card = Helper.DeserializeCard("trio", null, Data("{\"contentType\":1,\"baseName\":\"Trio\",\"subTitle\":\"Combo\",\"attack\":8,\"health\":6,\"rarity\":1,\"cardCombinations\":[{\"1\":1,\"2\":1,\"3\":1},{\"4\":3}]}"));

		Assert.True(card.IsStrategyCard);
		Assert.Equal("Trio - Combo", card.strategyCard.Name);
		Assert.Equal(6, card.strategyCard.Health);
		// The second combination {"4":3} reads back as three Air cards, so key 4 is CardType.Air.
		Assert.Equal(3, card.strategyCard.CardCombinations[1][CardType.Air]);
		Assert.Null(card.strategyCard.ImageName);
	}

	[Fact]
	public void ABoosterCardKeepsItsBoost()
	{
		// contentType 2 puts a BoosterCardDefinition in standardCard, and boosterType 1 reads back
		// as BoostType.Health.
		var card = Helper.DeserializeCard("well", null, Data("{\"contentType\":2,\"baseName\":\"Well\",\"subTitle\":\"\",\"cardType\":3,\"cost\":2,\"attack\":0,\"health\":0,\"imageName\":\"well\",\"rarity\":0,\"boost\":5,\"boosterType\":1,\"lifespan\":3}"));
		var booster = Assert.IsType<BoosterCardDefinition>(card.standardCard);

		Assert.Equal(BoosterCardDefinition.BoostType.Health, booster.GetBoostType());
		Assert.Equal(5, booster.GetBoost());
		Assert.Equal(3, booster.GetLifespan());
		// A clone starts with RemainingBoost equal to the boost, which is 5.
		Assert.Equal(5, ((BoosterCardDefinition)booster.Clone()).RemainingBoost);
	}

	[Theory]
	[InlineData("Unknown", "WipeOut")]
	[InlineData("WipeOut", "Unknown")]
	public void AnAbilityNameNotKnownIsSkipped(string first, string second)
	{
		// The ___contents array holds objects whose ___i key names the ability type; one name is
		// unknown, and in either order exactly one WipeOut must remain.
		string abilities = JsonWrapper.SerializeObject(new JsonObject { { "___contents", new JsonArray { new JsonObject { { "___i", first }, { "name", first } }, new JsonObject { { "___i", second }, { "name", second } } } } });
		JsonObject data = Data("{\"contentType\":0,\"baseName\":\"X\",\"subTitle\":\"\",\"cardType\":2,\"cost\":1,\"attack\":1,\"health\":1,\"imageName\":\"x\",\"rarity\":0}");
		data["abilities"] = abilities;

		Ability ability = Helper.DeserializeCard("x", null, data).standardCard.abilities.Single();

		Assert.IsType<WipeOut>(ability);
		Assert.Equal("WipeOut", ability.name);
	}

	/// <summary>
	/// Two names map to types with other names, Immediacy to ShrinkHealth and DirectAttack to
	/// DelayedShrinkHealth, and every other name maps to the type of the same name.
	/// </summary>
	[Theory]
	[InlineData("Immediacy", typeof(ShrinkHealth))]
	[InlineData("ChannelBoost", typeof(ChannelBoost))]
	[InlineData("ChannelBust", typeof(ChannelBust))]
	[InlineData("DirectAttack", typeof(DelayedShrinkHealth))]
	[InlineData("DelayedShrinkWealth", typeof(DelayedShrinkWealth))]
	[InlineData("DelayedAmplifyHealth", typeof(DelayedAmplifyHealth))]
	[InlineData("DelayedAmplifyWealth", typeof(DelayedAmplifyWealth))]
	[InlineData("DowngradeChannel", typeof(DowngradeChannel))]
	[InlineData("AmplifyHealth", typeof(AmplifyHealth))]
	[InlineData("AmplifyWealth", typeof(AmplifyWealth))]
	[InlineData("ShrinkWealth", typeof(ShrinkWealth))]
	[InlineData("WipeOut", typeof(WipeOut))]
	[InlineData("Mobility", typeof(Mobility))]
	[InlineData("Discard", typeof(Discard))]
	public void EachAbilityNameMakesItsAbility(string name, System.Type type)
	{
		// In the JSON, attack is a long and cost an unsigned long, and both must come back as the
		// ints -2 and 4 on the ability.
		string abilities = JsonWrapper.SerializeObject(new JsonObject { { "___contents", new JsonArray { new JsonObject { { "___i", name }, { "attack", -2L }, { "cost", 4UL }, { "name", "Named" } } } } });
		JsonObject data = Data("{\"contentType\":0,\"baseName\":\"X\",\"subTitle\":\"\",\"cardType\":2,\"cost\":1,\"attack\":1,\"health\":1,\"imageName\":\"x\",\"rarity\":0}");
		data["abilities"] = abilities;

		Ability ability = Helper.DeserializeCard("x", null, data).standardCard.abilities.Single();

		Assert.IsType(type, ability);
		Assert.Equal("Named", ability.name);
		Assert.Equal(-2, ability.attack);
		Assert.Equal(4, ability.cost);
	}
}
