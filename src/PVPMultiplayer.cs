using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// The persistent online manager on the photon manager object: the player's online status, room
/// matchmaking and friend challenges.
/// </summary>
public class PVPMultiplayer : PhotonUtils
{
    public static PVPMultiplayer Instance;
    public static bool wait;
    public static float timerVal;
    public static bool challengeAccepted;
    public static bool startTimer;
    public static bool kickedFromRoom;

    public bool goToDeckSelectionScene;
    public string playerJoined;
    public string opponentName;
    public bool rejectOtherChallenges;
    public bool isDeckSelected;

    public bool opponentJoined;

    public event Action OnWaitingToJoin;
    public event Action<float> OnTimerValue;

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Looks for a random opponent: joins an open room, or makes one and waits in it.
    /// </summary>
    public void FindRandomOpponent()
    {
        opponentJoined = false;
        PhotonNetwork.playerName = GameManager.SCREENNAME;
        if (!PhotonNetwork.connected)
        {
            PhotonNetwork.ConnectUsingSettings(GameManager.PHOTON_GAME_VERSION);
        }
        if (PhotonNetwork.room != null)
        {
            PhotonNetwork.LeaveRoom();
        }
        PhotonNetwork.JoinRandomRoom();
    }

    public override void OnPhotonRandomJoinFailed()
    {
        base.OnPhotonRandomJoinFailed();
        PhotonNetwork.CreateRoom(null, new RoomOptions { MaxPlayers = 2 }, null);
    }

    new void OnJoinedRoom()
    {
        base.OnJoinedRoom();
        opponentJoined = PhotonNetwork.room.playerCount > 1;
    }

    void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        base.OnPhotonPlayerConnected();
        opponentJoined = true;
    }

    public void StartGame() { }
    public void AcceptChallenge(string friendName) { }
    public void KickPlayers(string name, bool reject) { }
    /// <summary>
    /// Clears the waiting, challenge and room flags of the last match or challenge.
    /// </summary>
    public void ResetFlags()
    {
        wait = false;
        challengeAccepted = false;
        startTimer = false;
        kickedFromRoom = false;
        goToDeckSelectionScene = false;
        rejectOtherChallenges = false;
        playerJoined = null;
    }
    public void DeckSelected(bool selected) { }
    public void LeaveCurrentRoom(string friendId)
    {
        opponentJoined = false;
        PhotonNetwork.LeaveRoom();
    }
    public void GameEnd() { }

    /// <summary>
    /// Publishes whether the player is online and free for a challenge.
    /// </summary>
    public void UpdateUserStatus(int online, int available)
    {
        var request = new ExecuteCloudScriptRequest
        {
            FunctionName = "updateUserStatus",
            FunctionParameter = new { online = online, available = available }
        };
        PlayFabClientAPI.ExecuteCloudScript(request, (result) => { }, (err) => { Helper.Log(err); });
    }
}
