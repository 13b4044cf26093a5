using UnityEngine;
using UnityEngine.SceneManagement;

/*
 *  This class hides the challenge window when clicking the X,
 *  kicks a player that has joined and resets the multiplayer flags
 */
public class ChallengeNotificationWindow : MonoBehaviour {
	public void HideWindow()
    {
        // hide the notification window
        this.gameObject.transform.parent.gameObject.SetActive(false);
        
        // Only in the PlaySelection scene can this reload PlaySelection when the deck-selection
        // flag is set.
        if(SceneManager.GetActiveScene().name == "PlaySelection")
        {
            if(PVPMultiplayer.Instance.goToDeckSelectionScene)
            {
                SceneManager.LoadScene("PlaySelection");
            }
            Helper.Log("Hiding Window...");
        }
        else
        {
            Helper.Log("Player...." + PVPMultiplayer.Instance.playerJoined);
        }
        // Kicks any joined player before the flags are reset, since ResetFlags runs last
        // regardless.
        if(PVPMultiplayer.Instance.playerJoined != null)
        {
            PVPMultiplayer.Instance.KickPlayers(PVPMultiplayer.Instance.playerJoined, true);
        }

        PVPMultiplayer.Instance.ResetFlags();
    }

    public void CloseWindow()
    {
        // Destroys this object itself, unlike HideWindow which only deactivates the parent.
        NGUITools.Destroy(this.gameObject);
    }
}
