/*
 * Loads the start scene and checks that the shipped configuration sets the title, costs, timings,
 * opponents, category names and display mappings, then that adding a second AppManager leaves the
 * opponent and mapping counts unchanged.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.Json;
using UnityEngine;
using Xunit;

public class AppStartTests : GameTest
{
	[Fact]
	public void AppManagerLoadsTheShippedConfigOnlyOnce()
	{
		EngineHost.LoadScene("AppStart");
		int opponents = GameManager.GetOpponents().Count;

		Assert.True(GameManager.CONFIG_LOADED);
		Assert.Equal("DEVT1", PlayFabSettings.TitleId);
		Assert.Equal(5, Config.COST_FRESH_DRAW);
		Assert.Equal(1.5f, Config.HOVER_INTERVAL);
		Assert.Equal(3, opponents);
		Assert.Equal(2, GameManager.ROBOT_OPPONENTS.Count);
		Assert.Equal("Water", Config.CARD_CATEGORY_NAMES[2]);
		Assert.Equal(4, GameManager.CARDTYPE_DISPLAY_MAPPING[CardType.Air]);

		// The counts are compared with those taken before, so a second load that added entries
		// would fail here.
		new GameObject("Second App").AddComponent<AppManager>();
		Assert.Equal(opponents, GameManager.GetOpponents().Count);
		Assert.Equal(4, GameManager.CARDTYPE_DISPLAY_MAPPING.Count);
	}
}
