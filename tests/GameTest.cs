using System;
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
		PlayFabBackend.Reset();
		GameManager.ClearCurrentUser();
		GameManager.PLAY_MODE = GameMode.REALTIME;
		if (!GameManager.CONFIG_LOADED) new GameObject("App").AddComponent<AppManager>();
	}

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
