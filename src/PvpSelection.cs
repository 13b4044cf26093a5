using UnityEngine;

/// <summary>
/// Random online opponent: looks for one through the room service and, when nobody joins within
/// Config.PVP_OPPONENT_TIMEOUT, plays a robot opponent in a realtime AI match instead.
/// </summary>
public class PvpSelection : MonoBehaviour
{
    public bool LoadNextLevel;
    public UILabel statusLabel;

    private float waited;

    void OnEnable()
    {
        LoadNextLevel = false;
        waited = 0f;
        GameManager.PLAY_MODE = GameMode.PVP_RANDOM;
        GameManager.IS_PLAYING_RANDOM = true;
        GameManager.IS_ROBOT = false;
        statusLabel.text = "Looking for an opponent...";
        PVPMultiplayer.Instance.FindRandomOpponent();
    }

    void Update()
    {
        if (LoadNextLevel) { return; }
        if (PVPMultiplayer.Instance.opponentJoined)
        {
            statusLabel.text = "Opponent found!";
            LoadNextLevel = true;
            return;
        }

        waited += Time.deltaTime;
        if (waited >= Config.PVP_OPPONENT_TIMEOUT)
        {
            PVPMultiplayer.Instance.LeaveCurrentRoom(null);
            GameManager.IS_ROBOT = true;
            GameManager.OPPONENT = GameManager.ROBOT_OPPONENTS[Random.Range(0, GameManager.ROBOT_OPPONENTS.Count)];
            GameManager.PLAY_MODE = GameMode.REALTIME;
            statusLabel.text = "Opponent found!";
            LoadNextLevel = true;
        }
    }

    public void OnBackToMenu()
    {
        PVPMultiplayer.Instance.GameEnd();
    }
}
