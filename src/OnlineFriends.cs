/*
 * PlayFab ids of online friends, read by JsonUtility from CloudScript.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class OnlineFriends{
	public List<string> onlineFriends;
}
