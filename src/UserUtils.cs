/*
 * Logs the user out. It resets the player's multiplayer status and clears the PlayFab auth key,
 * the saved session ticket and the cached user. It then destroys the object tagged PhotonManager,
 * if one exists, fades out this object's audio and returns to the AppStart scene.
 */
using PlayFab;
using PlayFab.Internal;
using UnityEngine;

public class UserUtils : MonoBehaviour
{
    public AudioTransition audioHandler;
    private GameObject photonManager;

    public void Logout()
    {
        PVPMultiplayer.Instance.UpdateUserStatus(0, 0);
        PlayFabHttp.SetAuthKey(null);       // clear api token
        PlayerPrefs.DeleteKey(GameManager.PREFKEY_LAST_SESSION_TICKET);
        GameManager.ClearCurrentUser();

        // destroy photon player object
        photonManager = GameObject.FindGameObjectWithTag("PhotonManager");

        // The null check covers sessions in which no object carries the PhotonManager tag.
        if(photonManager != null)
        {
            Destroy(photonManager);
        }

        StartCoroutine(audioHandler.FadeAndLoadNextLevel(this.GetComponent<AudioSource>(), "AppStart"));
    }
}
