/*
 * Submit lowercases the email and chains three backend steps: the email login, then storing the
 * session ticket and linking the device, then fetching the user. Only a successful fetch reaches
 * LoadNextLevel, which loads the main menu and enables the photon manager. A failed login or fetch
 * stops the loader and shows the error. The loader is built in Start, so Submit needs Start to
 * have run.
 */
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// Log-in form beside Signup: logs in by email and password, stores the session, links the device
/// as sign-up does, fetches the user and goes on to the main menu.
/// </summary>
public class Login : MonoBehaviour
{
    public UILabel email;
    public UIInput passwordInput;
    public GameObject loaderPrefab;
    public GameObject msgWindowPrefab;
    public GameObject mainRoot;
    public GameObject photonManager;

    private Loading loader;

    void Start()
    {
        mainRoot = GameObject.Find("Main");
        loader = Helper.GetLoadingAnimation(mainRoot, loaderPrefab);
        // The loader is created hidden and shows only while a submit is in progress.
        loader.StopLoading();
    }

    public void Submit()
    {
        loader.StartLoading();
        var request = new LoginWithEmailAddressRequest
        {
            Email = email.text.ToLower(),
            Password = passwordInput.value
        };

        PlayFabClientAPI.LoginWithEmailAddress(request, (result) =>
        {
            GameManager.StoreSession(result.SessionTicket);
            GameManager.LinkDeviceToPlayfabAccount();
            GameManager.FetchAndSetPlayFabUser(LoadNextLevel, DisplayErrorMessage);
        }, DisplayErrorMessage);
    }

    private void LoadNextLevel()
    {
        loader.StopLoading();
        ResourceManager resourceManager = GameObject.Find("Resource Manager").GetComponent<ResourceManager>();
        resourceManager.UpdateAndLoadNextLevel("MainMenu");
        // This is enabled only after the user is fetched, so an online manager on it finds
        // PLAYFAB_USER set when its OnEnable runs.
        photonManager.SetActive(true);
    }

    private void DisplayErrorMessage(PlayFabError err)
    {
        loader.StopLoading();
        Helper.ShowPlayFabError(err, mainRoot, msgWindowPrefab);
    }

    public void Clear()
    {
        email.text = string.Empty;
        passwordInput.value = string.Empty;
    }
}
