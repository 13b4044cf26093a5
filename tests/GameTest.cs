/*
 * Base for the game's tests. Its constructor resets the shared static state (engine host, backend,
 * current user, play mode, ads, random seeds, photon rooms and sent RPCs), and its helpers make
 * accounts, sign them in, grant items and run the engine clock. Tests run one at a time because
 * that state is static.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh engine, backend and player, with the shipped config loaded.</summary>
public abstract class GameTest
{
	protected GameTest()
	{
		Scenes.Register();
		// Each test gets its own temporary data folder, so stored preferences do not carry over
		// between tests.
		EngineHost.PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		PlayFabBackend.Reset();
		GameManager.ClearCurrentUser();
		GameManager.PLAY_MODE = GameMode.REALTIME;
		GameManager.NUM_OF_PLAY_LOADS = 0;
		AdManager.Instance = null;
		// Fixed seeds make engine and backend random draws repeat from run to run.
		UnityEngine.Random.InitState(1);
		PlayFabBackend.Drops = new System.Random(1);
		PhotonNetwork.LeaveRoom();
		PhotonNetwork.Rooms.Clear();
		PhotonNetwork.SentRPCs.Clear();
		// Config statics outlive a test, so the app object is made only while CONFIG_LOADED is
		// false.
		if (!GameManager.CONFIG_LOADED) new GameObject("App").AddComponent<AppManager>();
	}

	/// <summary>An account made on the backend, as an earlier sign-up would have left it.</summary>
	protected static PlayFabAccount Account(string email = "ann@example.com", string name = "Ann")
	{
		PlayFabBackend.RegisterPlayFabUser(new PlayFab.ClientModels.RegisterPlayFabUserRequest { Email = email, Password = "secret123", DisplayName = name, Username = name });
		PlayFabAccount account = PlayFabBackend.Current;
		// Clearing the ticket leaves the account registered but signed out.
		PlayFabBackend.SessionTicket = null;
		return account;
	}

	/// <summary>The account signed in as a launch with its stored session leaves it, with the photon manager up.</summary>
	protected static PlayFabAccount SignIn(PlayFabAccount account)
	{
		PlayFabBackend.LoginWithEmailAddress(new PlayFab.ClientModels.LoginWithEmailAddressRequest { Email = account.Email, Password = "secret123" });
		GameManager.FetchAndSetPlayFabUser(null, null);
		// A frame runs before the photon manager starts, because PVPMultiplayer.OnEnable goes
		// online only once PLAYFAB_USER is set.
		EngineHost.RunFrame();
		Scenes.PhotonManager(true);
		EngineHost.RunFrame();
		return account;
	}

	protected static void Grant(PlayFabAccount account, string itemId, int copies)
	{
		for (int i = 0; i < copies; i++) PlayFabBackend.Grant(account, itemId);
	}

	/// <summary>
	/// Keeps the screen lines that start with "message: " and drops that 9-character prefix.
	/// </summary>
	protected static List<string> Messages() { return Scenes.Screen().Where(l => l.StartsWith("message: ")).Select(l => l.Substring(9)).ToList(); }

	/// <summary>
	/// The condition never holds, so the clock runs for the full number of seconds.
	/// </summary>
	protected static void Frames(float seconds) { EngineHost.RunUntil(() => false, seconds); }

	protected static void Until(Func<bool> condition, float seconds = 30f)
	{
		Assert.True(EngineHost.RunUntil(condition, seconds), "timed out");
	}

	protected static T Find<T>() where T : UnityEngine.Object
	{
		T[] found = UnityEngine.Object.FindObjectsOfType<T>();
		return found.Length > 0 ? found[0] : null;
	}
}
