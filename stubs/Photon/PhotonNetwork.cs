// Stand-in for Photon PUN (the online-room service): one local client. Connecting, joining or
// creating rooms happen at once on this machine; the host side (PhotonHost) lets a remote player
// join, send its RPCs and stream values, and leave. Not Photon; only what the game calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ExitGames.Client.Photon { }

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { Others, OthersBuffered }
public enum DisconnectCause { DisconnectByClientTimeout, DisconnectByServerTimeout, Exception }

public class PhotonPlayer
{
	public string name;
	public int ID;
	public bool isLocal;
	public PhotonPlayer(string name, int id, bool isLocal) { this.name = name; ID = id; this.isLocal = isLocal; }
}

public class Room
{
	public string Name;
	public bool IsOpen = true;
	public bool IsVisible = true;
	public int MaxPlayers;
	public readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	public int playerCount { get { return players.Count; } }
	public int PlayerCount { get { return players.Count; } }
}

public class RoomOptions { public byte MaxPlayers; public bool IsVisible = true; }
public class TypedLobby { }

public class NetworkingPeer
{
	public List<string> AvailableRegions;
	public string CloudRegion = "local";
}

public struct PhotonMessageInfo
{
	public PhotonPlayer sender;
	public double timestamp;
	public PhotonMessageInfo(PhotonPlayer sender, double timestamp) { this.sender = sender; this.timestamp = timestamp; }
}

public class PhotonStream
{
	private readonly Queue<object> values;
	public readonly bool isWriting;
	public PhotonStream(bool isWriting, IEnumerable<object> values) { this.isWriting = isWriting; this.values = new Queue<object>(values ?? new object[0]); }
	public void SendNext(object value) { values.Enqueue(value); }
	public object ReceiveNext() { return values.Dequeue(); }
	public List<object> ToList() { return values.ToList(); }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
	public bool isMine = true;
	public int viewID;
	public PhotonPlayer owner;

	/// <summary>Calls to others are kept for the host side to read as the remote client would receive them.</summary>
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		// target is ignored: Others and OthersBuffered are recorded alike, and nothing is kept for
		// players who join later as PUN does for buffered calls.
		PhotonNetwork.SentRPCs.Add(Tuple.Create(viewID, methodName, parameters));
	}
}

public static class PhotonNetwork
{
	public static bool connected;
	public static bool isMasterClient;
	public static bool isMessageQueueRunning = true;
	public static string gameVersion;
	public static string playerName = "";
	public static Room room;
	public static PhotonPlayer player = new PhotonPlayer("", 1, true);
	public static NetworkingPeer networkingPeer = new NetworkingPeer();
	public static readonly List<Room> Rooms = new List<Room>();
	public static readonly List<Tuple<int, string, object[]>> SentRPCs = new List<Tuple<int, string, object[]>>();
	private static int nextViewId = 1;

	/// <summary>
	/// Seconds since this app started, not PUN's server time shared by every client in the room.
	/// </summary>
	public static double time { get { return Time.time; } }
	public static PhotonPlayer[] otherPlayers { get { return room == null ? new PhotonPlayer[0] : room.players.Where(p => !p.isLocal).ToArray(); } }

	/// <summary>A PUN callback to every active object, as PUN sends them.</summary>
	internal static void Broadcast(string message, object argument = null)
	{
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>().Select(b => b.gameObject).Distinct().ToList())
			go.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// The connection and its callbacks complete before this returns; in PUN they arrive in later
	/// frames once the server answers.
	/// </summary>
	public static bool ConnectUsingSettings(string version)
	{
		gameVersion = version;
		connected = true;
		player.name = playerName;
		Broadcast("OnConnectedToPhoton");
		Broadcast("OnConnectedToMaster");
		return true;
	}

	public static bool JoinRandomRoom()
	{
		Room open = Rooms.FirstOrDefault(r => r.IsOpen && r.IsVisible && (r.MaxPlayers == 0 || r.playerCount < r.MaxPlayers));
		// Failure is reported at once and false is returned; PUN returns whether the request could
		// be sent and reports a failed join only through the callback.
		if (open == null) { Broadcast("OnPhotonRandomJoinFailed"); return false; }
		Enter(open, false);
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		Room target = Rooms.FirstOrDefault(r => r.Name == roomName && r.IsOpen);
		if (target == null) { Broadcast("OnPhotonJoinRoomFailed"); return false; }
		Enter(target, false);
		return true;
	}

	public static bool CreateRoom(string roomName, RoomOptions options, TypedLobby lobby)
	{
		// A name already in Rooms is not refused here, whereas Photon fails the create and calls
		// OnPhotonCreateRoomFailed.
		Room created = new Room { Name = roomName ?? Guid.NewGuid().ToString("N"), MaxPlayers = options != null ? options.MaxPlayers : 0, IsVisible = options == null || options.IsVisible };
		Rooms.Add(created);
		Enter(created, true);
		Broadcast("OnCreatedRoom");
		return true;
	}

	private static void Enter(Room target, bool master)
	{
		if (room != null) {
			room.players.Remove(player);
			if (room.players.Count == 0) Rooms.Remove(room);
		}
		room = target;
		isMasterClient = master || target.players.Count == 0;
		player.name = playerName;
		target.players.Add(player);
		Broadcast("OnJoinedRoom");
	}

	public static bool LeaveRoom()
	{
		if (room == null) return false;
		room.players.Remove(player);
		if (room.players.Count == 0) Rooms.Remove(room);
		room = null;
		isMasterClient = false;
		Broadcast("OnLeftRoom");
		return true;
	}

	/// <summary>
	/// Only this client gets the object: group is ignored and no instantiate message reaches other
	/// players, unlike PUN.
	/// </summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		GameObject prefab = Resources.Load<GameObject>(prefabName);
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
		PhotonView view = go.GetComponent<PhotonView>();
		if (view != null) { view.viewID = nextViewId++; view.isMine = true; view.owner = player; }
		return go;
	}
}

/// <summary>
/// The host side of the room stand-in (not a PUN name): a remote player joins, instantiates its
/// network objects, sends its RPCs and stream values, and leaves; the local side's stream is read.
/// </summary>
public static class PhotonHost
{
	private static int nextId = 2;

	public static PhotonPlayer RemoteJoins(string name)
	{
		PhotonPlayer remote = new PhotonPlayer(name, nextId++, false);
		PhotonNetwork.room.players.Add(remote);
		PhotonNetwork.Broadcast("OnPhotonPlayerConnected", remote);
		return remote;
	}

	/// <summary>A room made by a remote player, for the local client to join.</summary>
	public static Room RemoteCreatesRoom(string roomName, string playerName)
	{
		Room room = new Room { Name = roomName, MaxPlayers = 2 };
		room.players.Add(new PhotonPlayer(playerName, nextId++, false));
		PhotonNetwork.Rooms.Add(room);
		return room;
	}

	public static void RemoteLeaves(PhotonPlayer remote)
	{
		PhotonNetwork.room.players.Remove(remote);
		PhotonNetwork.Broadcast("OnPhotonPlayerDisconnected", remote);
	}

	public static GameObject RemoteInstantiate(string prefabName, PhotonPlayer owner)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefabName), Vector3.zero, Quaternion.identity);
		PhotonView view = go.GetComponent<PhotonView>();
		view.isMine = false;
		view.owner = owner;
		return go;
	}

	/// <summary>Runs an RPC the remote player sent to its object here; an iterator RPC runs as a coroutine.</summary>
	public static void RemoteRPC(GameObject target, string method, params object[] args)
	{
		PhotonPlayer sender = target.GetComponent<PhotonView>().owner ?? PhotonNetwork.otherPlayers.FirstOrDefault();
		object[] full = args.Concat(new object[] { new PhotonMessageInfo(sender, PhotonNetwork.time) }).ToArray();
		Call(target, method, full);
	}

	/// <summary>What the object writes to the stream this tick.</summary>
	public static List<object> Write(GameObject target)
	{
		PhotonStream stream = new PhotonStream(true, null);
		Call(target, "OnPhotonSerializeView", new object[] { stream, new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time) });
		return stream.ToList();
	}

	/// <summary>Hands the object the values the remote side wrote.</summary>
	public static void Read(GameObject target, PhotonPlayer sender, params object[] values)
	{
		Call(target, "OnPhotonSerializeView", new object[] { new PhotonStream(false, values), new PhotonMessageInfo(sender, PhotonNetwork.time) });
	}

	private static void Call(GameObject target, string method, object[] args)
	{
		foreach (UnityEngine.MonoBehaviour b in target.GetComponents<UnityEngine.MonoBehaviour>()) {
			for (Type t = b.GetType(); t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType) {
				System.Reflection.MethodInfo m = t.GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
				if (m == null || m.GetParameters().Length != args.Length) continue;
				object result = m.Invoke(b, args);
				if (result is System.Collections.IEnumerator routine) b.StartCoroutine(routine);
				break;
			}
		}
	}
}
