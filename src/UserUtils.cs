using PlayFab;
using PlayFab.Internal;
using UnityEngine;

public class UserUtils : MonoBehaviour
{
    public AudioTransition audioHandler;
    private GameObject obj;

    public void Logout()
    {
        PVPMultiplayer.Instance.UpdateUserStatus(0, 0);
        PlayFabHttp.SetAuthKey(null);       // clear api token
        PlayerPrefs.DeleteKey(GameManager.PREFKEY_LAST_SESSION_TICKET);
        GameManager.ClearCurrentUser();

        // destroy photon player object
        obj = GameObject.FindGameObjectWithTag("PhotonManager");

        if(obj != null)
        {
            Destroy(obj);
        }

        StartCoroutine(audioHandler.FadeAndLoadNextLevel(this.GetComponent<AudioSource>(), "AppStart"));
    }
}
