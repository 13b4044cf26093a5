/*
 * Tests friend challenges in both directions. FriendChallengeTests registers friends as hosted
 * Facebook friends with online and available flags, then signs in, grants the starter bundle,
 * picks a deck and logs in to Facebook. It then challenges a friend whose room the remote side
 * created, and checks acceptance, rejection, timeout and a busy friend. IncomingChallengeTests has
 * remote players join the signed-in player's room and checks accepting, rejecting, expiry and
 * closing the notification window, following the RPCs sent and the state of PVPMultiplayer.
 */
using System.Linq;
using Facebook.Unity;
using PlayFab;
using UnityEngine;
using Xunit;

public class FriendChallengeTests : GameTest
{
	PlayFabAccount me, bea;
	ChallengeFriendsPanel panel;

	/// <summary>
	/// Creates the friend's account, sets Online and Available together from one flag, and adds the
	/// Facebook id and name pair to the static hosted friend list.
	/// </summary>
	PlayFabAccount Friend(string name, string facebookId, bool online)
	{
		PlayFabAccount friend = Account(name.ToLower() + "@example.com", name);
		friend.FacebookId = facebookId;
		friend.Online = friend.Available = online ? 1 : 0;
		FB.HostFriends.Add(new System.Collections.Generic.KeyValuePair<string, string>(facebookId, name));
		return friend;
	}

	void OpenFriends(bool beaOnline = true)
	{
		// Clearing the static friend list and logging out first means each test starts with no
		// friends and no Facebook session.
		FB.HostFriends.Clear();
		FB.LogOut();
		bea = Friend("Bea", "fb-bea", beaOnline);
		Friend("Cid", "fb-cid", false);
		me = SignIn(Account());
		// The starter bundle script is called directly for the signed-in account before a deck is
		// picked on the play selection scene.
		PlayFabBackend.CloudScripts["grantStarterBundle"](me, new PlayFab.Json.JsonObject(), null);
		Application.LoadLevel("PlaySelection");
		Until(() => Object.FindObjectsOfType<DeckDisplay>().Length > 0);
		Scenes.Click(Scenes.Deck("Fire and Earth"));
		Find<FBController>().LoginFacebook();
		EngineHost.RunFrames(5);
		panel = Find<ChallengeFriendsPanel>();
	}

	[Fact]
	public void LoggingInToFacebookListsTheFriendsWhoAreOnline()
	{
		OpenFriends();

		Assert.Equal(FB.HostUserId, me.FacebookId);
		Assert.Equal(AccessToken.CurrentAccessToken.TokenString, PlayerPrefs.GetString(GameManager.FACEBOOK_ACCESS_TOKEN));
		// Two friends are registered but only one is online, so exactly one row is listed.
		ChallengeFriendData row = panel.friendsBtnParent.GetComponentsInChildren<ChallengeFriendData>().Single();
		Assert.Equal("Bea", row.nameLbl.text);
		Assert.Equal(bea.PlayFabId, row.playfabID);
		Assert.NotNull(row.profilePic.mainTexture);
		Assert.True(row.online.activeSelf);
		Assert.False(panel.deckSelectionObject.activeSelf);
	}

	[Fact]
	public void WithNoFriendOnlineThePanelSaysSo()
	{
		OpenFriends(beaOnline: false);

		Assert.Empty(panel.friendsBtnParent.GetComponentsInChildren<ChallengeFriendData>());
		Assert.StartsWith("You don’t have any Facebook friends online.", panel.message.GetComponentInChildren<UILabel>().text);
	}

	void Challenge()
	{
		OpenFriends();
		// The friend owns a room named after their PlayFab id, and the challenge joins it, as the
		// room name check below shows.
		PhotonHost.RemoteCreatesRoom(bea.PlayFabId, "Bea");
		Scenes.Click(panel.friendsBtnParent.GetComponentsInChildren<ChallengeFriendData>().Single().gameObject);
		Assert.True(panel.challengeButton.isEnabled);
		panel.ChallengeFriend();
		EngineHost.RunFrames(2);
	}

	[Fact]
	public void AChallengedFriendWhoAcceptsLeadsBothToTheMatch()
	{
		Challenge();
		Assert.Equal(bea.PlayFabId, PhotonNetwork.room.Name);
		Assert.Equal("Waiting for your so-called \"friend\" to accept the challenge...", panel.connectionMessage.text);
		// After three seconds the countdown reads 00:57, so it starts from one minute.
		Frames(3f);
		Assert.Equal("00:57", panel.timerLabel.text);

		// The accept and begin RPCs arrive as if sent by the friend, and they lead to the PvP
		// scene in friends mode.
		PhotonHost.RemoteRPC(PVPMultiplayer.Instance.gameObject, "ChallengeAccepted", "Bea");
		Assert.Equal("Game on! Accept nothing but victory!", panel.connectionMessage.text);
		PhotonHost.RemoteRPC(PVPMultiplayer.Instance.gameObject, "BeginGame");
		EngineHost.RunFrames(3);

		Assert.Equal("PvPRealtime", EngineHost.ActiveScene);
		Assert.Equal(GameMode.PVP_FRIENDS, GameManager.PLAY_MODE);
		Assert.Equal("Bea", PVPMultiplayer.Instance.opponentName);
	}

	[Fact]
	public void ARejectionSaysSoAndTheChallengerGoesBackOnline()
	{
		Challenge();

		PhotonHost.RemoteRPC(PVPMultiplayer.Instance.gameObject, "Kicked");

		Assert.Equal("OUCH! Your game challenge has been rejected. Challenge another friend.", panel.connectionMessage.text);
		// After the rejection the player is back in their own room, which is named by their
		// PlayFab id.
		Assert.Equal(me.PlayFabId, PhotonNetwork.room.Name);
	}

	[Fact]
	public void AChallengeNobodyAnswersTimesOut()
	{
		Challenge();

		// Sixty-two seconds passes the one-minute countdown, which stops the timer and returns the
		// player to their own room.
		Frames(62f);

		Assert.StartsWith("Looks like your friend is getting a coffee...", panel.connectionMessage.text);
		Assert.False(PVPMultiplayer.startTimer);
		Assert.Equal(me.PlayFabId, PhotonNetwork.room.Name);
	}

	[Fact]
	public void AFriendAskingWhileBusyIsTurnedDown()
	{
		OpenFriends();
		// The friend becomes unavailable after the list is shown, so the challenge is refused even
		// though the row is still there.
		bea.Available = 0;
		Scenes.Click(panel.friendsBtnParent.GetComponentsInChildren<ChallengeFriendData>().Single().gameObject);

		panel.ChallengeFriend();
		EngineHost.RunFrames(2);

		Assert.StartsWith("Your friend is in the middle of the game", panel.message.GetComponentInChildren<UILabel>().text);
		Assert.Equal(me.PlayFabId, PhotonNetwork.room.Name);
	}
}

public class IncomingChallengeTests : GameTest
{
	PVPMultiplayer multiplayer;

	void Online()
	{
		SignIn(Account());
		multiplayer = PVPMultiplayer.Instance;
		// Signing in is expected to mark the account online before remote players join.
		Assert.Equal(1, PlayFabBackend.Current.Online);
	}

	static ChallengeAcceptReject Row(string name)
	{
		// Finds the challenge row whose first child label holds the challenger's name.
		return Object.FindObjectsOfType<ChallengeAcceptReject>().Single(r => r.transform.GetChild(0).GetComponent<UILabel>().text == name);
	}

	[Fact]
	public void AcceptingAChallengeLeadsToTheFriendMatchAndQuittingItEndsFriendsMode()
	{
		Online();
		PhotonHost.RemoteJoins("Bea");
		EngineHost.RunFrame();

		// Accepting removes the rows, the window and playerJoined, sends ChallengeAccepted and
		// opens the play selection in friends mode.
		Row("Bea").Accept();
		EngineHost.RunFrame();

		Assert.Empty(Object.FindObjectsOfType<ChallengeAcceptReject>());
		Assert.Null(Find<ChallengeNotificationWindow>());
		Assert.Null(multiplayer.playerJoined);
		Assert.Equal("ChallengeAccepted", PhotonNetwork.SentRPCs.Last().Item2);
		Assert.Equal(GameMode.PVP_FRIENDS, GameManager.PLAY_MODE);
		Assert.Equal("PlaySelection", EngineHost.ActiveScene);
		EngineHost.RunFrames(2);
		Assert.True(Find<PlayerSelection>().multiplayer.activeSelf);

		GameManager.PLAYERDECKDEFINITION = GameManager.GetDeck(1);
		Find<BeginMatch>().StartGame();
		EngineHost.RunFrame();
		Assert.Equal("BeginGame", PhotonNetwork.SentRPCs.Last().Item2);
		Assert.Equal("PvPRealtime", EngineHost.ActiveScene);

		// Quitting returns the player to their own room, and on the next play selection the base
		// button shows and the multiplayer panel is hidden, so friends mode has ended.
		Find<PVPRealtimePlayManager>().QuitOK();
		EngineHost.RunFrame();
		Assert.Equal(GameManager.PLAYFAB_USER.PlayFabId, PhotonNetwork.room.Name);
		Application.LoadLevel("PlaySelection");
		EngineHost.RunFrames(2);
		Assert.True(Find<PlaySelection>().baseButton.activeSelf);
		Assert.False(Find<PlayerSelection>().multiplayer.activeSelf);
	}

	[Fact]
	public void RejectingAChallengeSendsTheFriendAway()
	{
		Online();
		PhotonHost.RemoteJoins("Bea");
		EngineHost.RunFrame();

		Row("Bea").Reject();
		EngineHost.RunFrame();

		Assert.Equal("Kicked", PhotonNetwork.SentRPCs.Last().Item2);
		Assert.Empty(multiplayer.challenges);
		Assert.Empty(Object.FindObjectsOfType<ChallengeAcceptReject>());
	}

	[Fact]
	public void AcceptingWhileAnotherChallengeIsOpenAsksToRejectItFirst()
	{
		Online();
		PhotonHost.RemoteJoins("Bea");
		PhotonHost.RemoteJoins("Cid");
		EngineHost.RunFrame();

		// With two challenges open, accepting one only sets rejectOtherChallenges: both challenges
		// stay and the mode does not change.
		Row("Cid").Accept();

		Assert.True(multiplayer.rejectOtherChallenges);
		Assert.Equal(2, multiplayer.challenges.Count);
		Assert.NotEqual(GameMode.PVP_FRIENDS, GameManager.PLAY_MODE);
	}

	[Fact]
	public void AnUnansweredChallengeExpiresAfterItsMinute()
	{
		Online();
		PhotonHost.RemoteJoins("Bea");
		// After 30.5 seconds the timer reads 29, and another 30 seconds expire the challenge,
		// which sends Kicked.
		Frames(30.5f);
		Assert.Equal("29", multiplayer.challenges.Single().challengeTimer.text);

		Frames(30f);

		Assert.Empty(multiplayer.challenges);
		Assert.Equal("Kicked", PhotonNetwork.SentRPCs.Last().Item2);
	}

	[Fact]
	public void ClosingTheWindowTurnsTheChallengerAwayAndResetsTheFlags()
	{
		Online();
		PhotonHost.RemoteJoins("Bea");
		EngineHost.RunFrame();
		// wait is set by hand so the test can see HideWindow reset it.
		PVPMultiplayer.wait = true;

		Find<ChallengeNotificationWindow>().HideWindow();

		Assert.Null(multiplayer.playerJoined);
		Assert.False(PVPMultiplayer.wait);
		Assert.Empty(multiplayer.challenges);
		Assert.Null(Find<GeneratePlayers>());
	}
}
