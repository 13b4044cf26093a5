/*
 * Handles accepting or rejecting a friend's challenge: the friend's name is read from the first
 * child's label, and each choice is logged to analytics before the multiplayer manager is called.
 */
using UnityEngine;
using Facebook.Unity;
using UnityEngine.Analytics;

public class ChallengeAcceptReject : MonoBehaviour
{
    private string friendName;

    void Start()
    {
        // The name is read only once here, so later edits to the label are not picked up.
        friendName = transform.GetChild(0).GetComponent<UILabel>().text;
    }

    public void Accept()
    {
        Analytics.CustomEvent("Challenge:Accepted");
        PVPMultiplayer.Instance.AcceptChallenge(friendName);
    }

    public void Reject()
    {
        Analytics.CustomEvent("Challenge:Rejected");
        PVPMultiplayer.Instance.KickPlayers(friendName, true);
    }
}
