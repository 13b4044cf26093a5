using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// The persistent online manager on the photon manager object: the player's online status, random
/// matchmaking, and friend challenges. An online player waits in a room named after their
/// PlayFab id; a friend joining it is an incoming challenge, and a challenger joins the friend's
/// room and waits for an answer.
/// </summary>
public class PVPMultiplayer : PhotonUtils
{
    public static PVPMultiplayer Instance;
    public static bool wait;
    public static float timerVal = 60;
    public static bool challengeAccepted;
    public static bool startTimer;
    public static bool kickedFromRoom;

    public bool goToDeckSelectionScene;
    public string playerJoined;
    public string opponentName;
    public bool rejectOtherChallenges;
    public bool isDeckSelected;
    public bool opponentJoined;
    public List<Challenge> challenges = new List<Challenge>();
    public GeneratePlayers challengeRows;

    public event Action OnWaitingToJoin;
    public event Action<float> OnTimerValue;

    private bool lookingForRandom;
    private float countdown;

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnEnable()
    {
        if (GameManager.PLAYFAB_USER != null)
        {
            GoOnline();
        }
    }

    /// <summary>
    /// Sits in the player's own room, open to friends' challenges.
    /// </summary>
    private void GoOnline()
    {
        PhotonNetwork.playerName = GameManager.SCREENNAME;
        if (!PhotonNetwork.connected)
        {
            PhotonNetwork.ConnectUsingSettings(GameManager.PHOTON_GAME_VERSION);
        }
        lookingForRandom = false;
        PhotonNetwork.CreateRoom(GameManager.PLAYFAB_USER.PlayFabId, new RoomOptions { MaxPlayers = 2, IsVisible = false }, null);
        UpdateUserStatus(1, 1);
    }

    /// <summary>
    /// Looks for a random opponent: joins an open room, or makes one and waits in it.
    /// </summary>
    public void FindRandomOpponent()
    {
        opponentJoined = false;
        lookingForRandom = true;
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

    /// <summary>
    /// In a random match room the opponent has come; in the player's own room a friend challenges.
    /// </summary>
    void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        base.OnPhotonPlayerConnected();
        opponentJoined = true;
        if (lookingForRandom || GameManager.PLAYFAB_USER == null || PhotonNetwork.room.Name != GameManager.PLAYFAB_USER.PlayFabId) { return; }

        playerJoined = player.name;
        challenges.Add(new Challenge(player.name, 60f, true));
        challengeRows.transform.parent.gameObject.SetActive(true);
        challengeRows.CreatePlayers(challenges);
    }

    void Update()
    {
        foreach (Challenge challenge in challenges.ToArray())
        {
            if (challenge.startTimer)
            {
                challenge.UpdateTimer(Time.deltaTime, (expired) => KickPlayers(expired.playerName, true));
            }
        }

        if (startTimer && !challengeAccepted)
        {
            countdown += Time.deltaTime;
            if (countdown >= 1f)
            {
                countdown -= 1f;
                timerVal -= 1f;
                if (OnTimerValue != null) { OnTimerValue(timerVal); }
                if (timerVal < 0)
                {
                    if (OnWaitingToJoin != null) { OnWaitingToJoin(); }
                    startTimer = false;
                    GoOnline();
                }
            }
        }
    }

    /// <summary>
    /// Leaves the room; with a friend's id, joins the friend's room and waits for the answer.
    /// </summary>
    public void LeaveCurrentRoom(string friendId)
    {
        opponentJoined = false;
        PhotonNetwork.LeaveRoom();
        if (friendId == null) { return; }

        PhotonNetwork.JoinRoom(friendId);
        wait = true;
        challengeAccepted = false;
        kickedFromRoom = false;
        timerVal = 60;
        countdown = 0f;
        startTimer = true;
        if (OnWaitingToJoin != null) { OnWaitingToJoin(); }
    }

    [PunRPC]
    void ChallengeAccepted(string friendName, PhotonMessageInfo info)
    {
        challengeAccepted = true;
        opponentName = friendName;
        if (OnWaitingToJoin != null) { OnWaitingToJoin(); }
    }

    [PunRPC]
    void Kicked(PhotonMessageInfo info)
    {
        kickedFromRoom = true;
        startTimer = false;
        if (OnWaitingToJoin != null) { OnWaitingToJoin(); }
        GoOnline();
    }

    [PunRPC]
    void BeginGame(PhotonMessageInfo info)
    {
        GameManager.PLAY_MODE = GameMode.PVP_FRIENDS;
        Application.LoadLevel("PvPRealtime");
    }

    public void AcceptChallenge(string friendName)
    {
        if (challenges.Count > 1)
        {
            rejectOtherChallenges = true;
            if (OnWaitingToJoin != null) { OnWaitingToJoin(); }
            return;
        }

        foreach (Challenge challenge in challenges)
        {
            if (challenge.playerRef != null) { Destroy(challenge.playerRef); }
        }
        challenges.Clear();
        challengeRows.transform.parent.gameObject.SetActive(false);
        playerJoined = null;
        opponentName = friendName;
        goToDeckSelectionScene = true;
        GameManager.PLAY_MODE = GameMode.PVP_FRIENDS;
        photonView.RPC("ChallengeAccepted", PhotonTargets.Others, new object[] { GameManager.SCREENNAME });
        Application.LoadLevel("PlaySelection");
    }

    /// <summary>
    /// Sends the challenger away and drops the challenge.
    /// </summary>
    public void KickPlayers(string name, bool reject)
    {
        photonView.RPC("Kicked", PhotonTargets.Others, new object[0]);
        Challenge challenge = challenges.Find(c => c.playerName == name);
        if (challenge != null)
        {
            challenges.Remove(challenge);
            if (challenge.playerRef != null) { Destroy(challenge.playerRef); }
        }
        if (playerJoined == name) { playerJoined = null; }
    }

    /// <summary>
    /// Starts the friend match: both players go to PvPRealtime.
    /// </summary>
    public void StartGame()
    {
        GameManager.PLAY_MODE = GameMode.PVP_FRIENDS;
        PhotonNetwork.room.IsOpen = false;
        photonView.RPC("BeginGame", PhotonTargets.Others, new object[0]);
        Application.LoadLevel("PvPRealtime");
    }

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

    public void DeckSelected(bool selected)
    {
        isDeckSelected = selected;
    }

    /// <summary>
    /// After a match: ends friends mode, leaves the match room and goes back online.
    /// </summary>
    public void GameEnd()
    {
        if (GameManager.PLAY_MODE == GameMode.PVP_FRIENDS) { GameManager.PLAY_MODE = GameMode.REALTIME; }
        PhotonNetwork.LeaveRoom();
        GoOnline();
    }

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
