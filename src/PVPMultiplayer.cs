using System;
using UnityEngine;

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

    public event Action OnWaitingToJoin;
    public event Action<float> OnTimerValue;

    public void StartGame() { }
    public void AcceptChallenge(string friendName) { }
    public void KickPlayers(string name, bool reject) { }
    public void ResetFlags() { }
    public void DeckSelected(bool selected) { }
    public void LeaveCurrentRoom(string friendId) { }
    public void GameEnd() { }
    public void UpdateUserStatus(int online, int available) { }
}
