using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//Coroutine manager which manages starting a coroutine of iteration result which returns a coroutine
//This is required since you can normally only start a coroutine on a game object, not from a static class
//A temporary "Coroutiner" game object is created for each call and destroyed once the coroutine completes

public class Coroutiner
{
	/// <summary>
	/// Each call makes its own host object, which survives scene loads and is destroyed only when
	/// the routine ends. A routine that never ends keeps its host.
	/// </summary>
	public static Coroutine StartCoroutine(IEnumerator iterationResult)
	{
		var go = new GameObject("Coroutiner");

		var coroutiner = go.AddComponent(typeof(CoroutinerInstance)) as CoroutinerInstance; 
		return coroutiner.ProcessWork(iterationResult);
	}
}

public class CoroutinerInstance : MonoBehaviour
{
	void Awake()
	{
		DontDestroyOnLoad(this);
	}

	public Coroutine ProcessWork(IEnumerator iterationResult)
	{
		return StartCoroutine(DestroyWhenComplete(iterationResult));
	}

	public IEnumerator DestroyWhenComplete(IEnumerator iterationResult)
	{
		// The host waits on the nested routine, so it is destroyed only after that routine
		// finishes.
		yield return StartCoroutine(iterationResult);
		Destroy(gameObject);
	}
}
