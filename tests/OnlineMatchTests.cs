/*
 * Drives matchmaking from PlaySelection and a running PvP realtime match, with the remote client
 * simulated through PhotonHost and accounts served by PlayFabBackend. MatchmakingTests check which
 * of three things decides the match: a robot fallback, a remote join or an existing open room.
 * OnlineMatchTests build a two-player room with StartOnline, as master or as the joining client,
 * then check RPCs, streamed state and a mid-match departure.
 */
using System.Linq;
using PlayFab;
using PlayFab.Json;
using UnityEngine;
using Xunit;

public class MatchmakingTests : GameTest
{
	/// <summary>
	/// Signs in and grants the starter bundle through its cloud script. It then waits for the deck
	/// displays, picks the Fire and Earth deck and starts the search for a human opponent.
	/// </summary>
	void LookForAnOpponent()
	{
		SignIn(Account());
		PlayFabBackend.CloudScripts["grantStarterBundle"](PlayFabBackend.Current, new JsonObject(), null);
		Application.LoadLevel("PlaySelection");
		Until(() => Object.FindObjectsOfType<DeckDisplay>().Length > 0);
		Scenes.Click(Scenes.Deck("Fire and Earth"));
		Find<PlayerSelection>().ShowPlayerOpponents();
	}

	[Fact]
	public void WhenNobodyJoinsARobotIsTheOpponentInARealtimeMatch()
	{
		LookForAnOpponent();
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.Equal(GameManager.PHOTON_GAME_VERSION, PhotonNetwork.gameVersion);

		// Allows the opponent timeout plus ten seconds, so the robot fallback has time to start
		// after the search gives up.
		Until(() => EngineHost.ActiveScene != "PlaySelection", Config.PVP_OPPONENT_TIMEOUT + 10f);

		Assert.Equal("RealTime", EngineHost.ActiveScene);
		Assert.True(GameManager.IS_ROBOT);
		Assert.Contains(GameManager.OPPONENT, GameManager.ROBOT_OPPONENTS);
		Assert.Null(PhotonNetwork.room);
	}

	[Fact]
	public void ARemotePlayerJoiningStartsTheOnlineMatch()
	{
		LookForAnOpponent();
		Frames(3f);
		PhotonHost.RemoteJoins("Rival");

		Until(() => EngineHost.ActiveScene != "PlaySelection");

		Assert.Equal("PvPRealtime", EngineHost.ActiveScene);
		Assert.True(GameManager.IS_PLAYING_RANDOM);
		Assert.False(GameManager.IS_ROBOT);
	}

	[Fact]
	public void AnOpenRoomIsJoinedAndGoingBackReturnsToTheOwnRoom()
	{
		// The remote room exists before the search starts, so the search joins it instead of
		// holding its own room as master.
		PhotonHost.RemoteCreatesRoom("theirs", "Rival");
		LookForAnOpponent();
		Assert.Equal("theirs", PhotonNetwork.room.Name);
		Assert.False(PhotonNetwork.isMasterClient);

		Find<PlayerSelection>().OnBackToMenu();

		Assert.Equal(GameManager.PLAYFAB_USER.PlayFabId, PhotonNetwork.room.Name);
	}
}

public class OnlineMatchTests : GameTest
{
	PVPRealtimePlayManager manager;
	GameObject remote;
	PhotonPlayer rival;

	/// <summary>
	/// With master true, this client creates the room and the rival joins it. Otherwise the rival's
	/// room comes first, and this client joins at random and takes the rival as its one other
	/// player. The scene's first sent RPC must exist within the two frames after loading, since
	/// SentRPCs[0] is replayed as the rival's setup.
	/// </summary>
	void StartOnline(bool master = true)
	{
		SignIn(Account());
		GameManager.PLAY_MODE = GameMode.PVP_RANDOM;
		GameManager.PLAYERDECKDEFINITION = GameManager.GetDeck(1);
		PhotonNetwork.ConnectUsingSettings("1.0");
		if (master) {
			PhotonNetwork.CreateRoom("room", new RoomOptions { MaxPlayers = 2 }, null);
			rival = PhotonHost.RemoteJoins("Rival");
		} else {
			PhotonHost.RemoteCreatesRoom("room", "Rival");
			PhotonNetwork.JoinRandomRoom();
			rival = PhotonNetwork.otherPlayers[0];
		}
		Application.LoadLevel("PvPRealtime");
		EngineHost.RunFrames(2);
		manager = Find<PVPRealtimePlayManager>();
		remote = PhotonHost.RemoteInstantiate("NetworkPlayer", rival);
		// The rival's client sends what this one sends for its starter deck, a deck file.
		PhotonHost.RemoteRPC(remote, "SetupOpponent", PhotonNetwork.SentRPCs[0].Item3);
		EngineHost.RunFrame();
	}

	[Fact]
	public void ARemotePlayerJoinsPlaysACardOnTheLocalLanesAndTheMatchEnds()
	{
		StartOnline();
		Player me = Scenes.Side(1), them = Scenes.Side(2);
		Assert.Equal(new object[] { "fire", "null" }, PhotonNetwork.SentRPCs[0].Item3.Take(2));
		Assert.Equal("Rival", them.screenName.text);
		Assert.Equal("Rival", GameManager.OPPONENT.Name);

		// The rival plays fire_drake with lane argument 2, and the test expects it on Lanes()[1]
		// after a second.
		PhotonHost.RemoteRPC(remote, "MakeOpponentMove", "fire_drake", 2, PhotonNetwork.time);
		Frames(1f);
		Assert.Equal("fire_drake", Scenes.Lanes()[1].GetChannelCards(them, true).Single().GetCardDefinition().GetID());

		PlayerCard played = Scenes.PlayACard(me);
		Assert.Equal("MakeOpponentMove", PhotonNetwork.SentRPCs.Last().Item2);
		Assert.Equal(played.GetCardDefinition().GetID(), PhotonNetwork.SentRPCs.Last().Item3[0]);
		them.playerHealth = 0;
		Until(() => EngineHost.ActiveScene == "GameOver", 40f);

		Assert.Equal(PlayResult.WIN, GameManager.PLAY_RESULT);
		Assert.Null(PhotonNetwork.room);

		EngineHost.RunFrame();
		Scenes.Tap(GameObject.Find("Continue"));
		EngineHost.RunFrame();
		Assert.Equal("MainMenu", EngineHost.ActiveScene);
		// After Continue the player is back in a room named by its PlayFab id, and a new remote
		// join there raises exactly one challenge prompt.
		Assert.Equal(GameManager.PLAYFAB_USER.PlayFabId, PhotonNetwork.room.Name);
		PhotonHost.RemoteJoins("Bea");
		EngineHost.RunFrame();
		Assert.Single(Object.FindObjectsOfType<ChallengeAcceptReject>());
	}

	[Fact]
	public void TheMasterStreamsTheTimerAndBothHealths()
	{
		StartOnline();
		Frames(2f);
		Scenes.Side(1).playerHealth = 180;

		var sent = PhotonHost.Write(manager.gameObject);

		// The manager streams three values: the timer as a float, then side 1's health (set to
		// 180) and side 2's (still 200). The local Player streams only its wealth, 15.
		Assert.Equal(3, sent.Count);
		Assert.IsType<float>(sent[0]);
		Assert.Equal(new object[] { 180, 200 }, sent.Skip(1));
		Assert.Equal(new object[] { 15 }, PhotonHost.Write(Scenes.Side(1).gameObject));
	}

	[Fact]
	public void TheOtherClientFollowsTheStreamedTimerHealthsAndWealth()
	{
		StartOnline(false);
		Player me = Scenes.Side(1), them = Scenes.Side(2);
		Assert.Empty(PhotonHost.Write(manager.gameObject));

		// Values are fed as if the rival's master had sent them. The master writes its own health
		// first, so 150 lands on them and 170 on me. The 33 read on the remote player object
		// becomes the rival's wealth.
		PhotonHost.Read(manager.gameObject, rival, 4.5f, 150, 170);
		PhotonHost.Read(remote, rival, 33);

		Assert.Equal(4.5f, manager.gameTimer.theTimer);
		Assert.False(manager.gameTimer.pause);
		Assert.Equal(new[] { 170, 150 }, new[] { me.playerHealth, them.playerHealth });
		Assert.Equal(33, them.GetWealth());
	}

	[Fact]
	public void AnOpponentWhoLeavesMidMatchHandsTheLocalPlayerTheWin()
	{
		StartOnline();
		Frames(2f);

		PhotonHost.RemoteLeaves(rival);

		Assert.True(manager.quitter.activeSelf);
		Assert.True(manager.gameTimer.pause);
		Assert.StartsWith("Take a bow!! You just won the game.", manager.msgWindow.msgText);
	}
}
