/*
 * Seeds players with statistics through WalletUtils, then checks the leaderboard's points and
 * tournament lists, a failed tournament request, the ordering of rows, the news shown on entering
 * the main menu, and how often the interstitial ad shows on the play selection scene.
 */
using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

public class CommunityTests : GameTest
{
	/// <summary>
	/// Each call signs in a new account named after the player and writes points, and writes the
	/// tournament statistic only when it is zero or above, so the default -1 keeps that player off
	/// the tournament board.
	/// </summary>
	void Points(string name, int points, int tournament = -1)
	{
		PlayFabAccount account = SignIn(Account(name.ToLower() + "@example.com", name));
		WalletUtils wallet = new GameObject("Wallet").AddComponent<WalletUtils>();
		wallet.AddStatistics("points", points);
		if (tournament >= 0) wallet.AddStatistics("tournament", tournament);
		EngineHost.RunFrame();
	}

	/// <summary>
	/// Builds each leaderboard row as rank, name and value joined by spaces, in the table's child
	/// order.
	/// </summary>
	static string[] Rows()
	{
		return Find<LeaderboardBrowser>().listTable.GetChildList().Select(t => t.GetComponent<LeaderboardItemDisplay>())
			.Select(r => r.rank.text + " " + r.playername.text + " " + r.value.text).ToArray();
	}

	[Fact]
	public void TheLeaderboardShowsPointsAndTheTournamentByRank()
	{
		Points("Bea", 40, 7);
		Points("Cid", 90);
		Points("Ann", 65, 12);

		Application.LoadLevel("Leaderboard");
		EngineHost.RunFrames(3);
		Assert.Equal(new[] { "1 Cid 90", "2 Ann 65", "3 Bea 40" }, Rows());
		Assert.False(Find<LeaderboardBrowser>().firstTourneyTagline.gameObject.activeSelf);

		Find<LeaderboardBrowser>().ShowTournament();
		EngineHost.RunFrames(3);

		// The player with no tournament statistic is missing here, so only two rows appear.
		Assert.Equal(new[] { "1 Ann 12", "2 Bea 7" }, Rows());
		Assert.Equal("The Winter Cup is on", Find<LeaderboardBrowser>().firstTourneyTagline.text);
		Assert.False(Find<LeaderboardBrowser>().tournamentButton.enabled);
	}

	[Fact]
	public void AFailedTournamentRequestShowsTheErrorAndStopsTheLoader()
	{
		Points("Ann", 1);
		Application.LoadLevel("Leaderboard");
		EngineHost.RunFrames(3);
		// With the session ticket cleared the tournament request is expected to fail, giving one
		// message and no loader left.
		PlayFabBackend.SessionTicket = null;

		Find<LeaderboardBrowser>().ShowTournament();
		EngineHost.RunFrames(3);

		Assert.Single(Messages());
		Assert.Null(Find<Loading>());
	}

	[Fact]
	public void RowsAreOrderedByRankWhateverTheirOrderOfArrival()
	{
		Points("Ann", 1);
		Application.LoadLevel("Leaderboard");
		EngineHost.RunFrames(2);
		LeaderboardBrowser browser = Find<LeaderboardBrowser>();
		NGUITools.DestroyChildren(browser.listTable.transform);
		// Rows are added for positions 2, 0 and 1, and each shown rank is the position plus one;
		// Reposition must put them in the order 1, 2, 3.
		foreach (int position in new[] { 2, 0, 1 }) {
			LeaderboardItemDisplay item = NGUITools.AddChild(browser.listTable.gameObject, browser.pointsLBListItemPrefab).GetComponent<LeaderboardItemDisplay>();
			item.Initialize(new PlayFab.ClientModels.PlayerLeaderboardEntry { Position = position, DisplayName = "P" + position, StatValue = 10 - position });
		}

		browser.listTable.Reposition();

		Assert.Equal(new[] { "1 P0 10", "2 P1 9", "3 P2 8" }, Rows());
	}

	[Fact]
	public void NewsNewerThanTheLastShownAppearsOnEnteringAndAllOnDemand()
	{
		SignIn(Account());
		// The stored release time lies between the news items, so only the two newer ones show on
		// entering, and the stored value then moves to the newest item's time.
		Helper.SetPreference(GameManager.PREFKEY_NEWS_LAST_RELEASED, "2026-10-15T00:00:00.0000000Z");

		Application.LoadLevel("MainMenu");
		EngineHost.RunFrames(3);
		NewsManager news = Find<NewsManager>();
		System.Func<string[]> titles = () => news.itemTable.GetChildList().Select(t => t.GetComponent<NewsItemDisplay>().title.text).ToArray();
		Assert.Equal(new[] { "Winter Cup", "New cards" }, titles());
		Assert.Equal("The tournament is open.", news.itemTable.GetChildList()[0].GetComponent<NewsItemDisplay>().desc.text);
		Assert.StartsWith("2026-12-01", PlayerPrefs.GetString(GameManager.PREFKEY_NEWS_LAST_RELEASED));
		Assert.Equal(1, PlayerPrefs.GetInt(GameManager.PREFKEY_NEWS_SHOWN));

		// Fetching all news adds the older item, and a second fetch must not add duplicate rows.
		news.FetchAllNews();
		EngineHost.RunFrames(3);

		Assert.Equal(new[] { "Winter Cup", "New cards", "Welcome" }, titles());
		news.FetchAllNews();
		EngineHost.RunFrame();
		Assert.Equal(new[] { "Winter Cup", "New cards", "Welcome" }, titles());
	}

	[Fact]
	public void TheInterstitialShowsOnTheCountedVisitOnly()
	{
		SignIn(Account());
		admob.Admob ads = admob.Admob.Instance();
		int shown = ads.ShownCount;
		Assert.True(Config.ADS_ENABLED);

		// NUM_OF_PLAY_LOADS counts visits and resets on the third: visits 1 to 4 leave it at 1, 2,
		// 0 and 1, and the ad shows once on the third visit and not again on the fourth.
		for (int visit = 1; visit <= 4; visit++) {
			Application.LoadLevel("PlaySelection");
			EngineHost.RunFrames(2);
			Assert.Equal(visit >= 3 ? 1 : 0, ads.ShownCount - shown);
			Assert.Equal(visit < 3 ? visit : visit - 3, GameManager.NUM_OF_PLAY_LOADS);
		}
	}
}
