/*
 * Runs the login scene. Start waits for any login already in progress. If a user is then loaded,
 * it moves to the main menu and activates the Photon manager object; if not, it calls
 * SetUserTracking with a fixed account. The other public methods switch between the login panel,
 * the signup panel and the main layout. CreateSLUser registers the validator account from Config
 * and only logs the result.
 */
using System.Collections;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class LoginManager : MonoBehaviour
{
    public AudioTransition audioHandler;
    public Login login;
    public Signup signup;
    public GameObject MainLayout;
    public GeneratePlayers generatePlayer;
    public GameObject photonManager;

    private IEnumerator Start()
    {
        // This call comes before the wait, so it runs whether or not a user is already signed in.
        generatePlayer.SaveObject();

        // Polling once per frame keeps PLAYFAB_USER from being read before the ongoing login has
        // set it.
        while (GameManager.IS_LOGGING_IN)
        {
            yield return null;
        }

        // if playfab user already loaded when game loaded. Log user in
        if (GameManager.PLAYFAB_USER != null)
        {
            Helper.Log("Quick signing: " + GameManager.PLAYFAB_USER.PrivateInfo.Email);
            ResourceManager resourceManager = GameObject.Find("Resource Manager").GetComponent<ResourceManager>();
            resourceManager.UpdateAndLoadNextLevel("MainMenu");
            photonManager.SetActive(true);
        }
        else
        {
            GameManager.SetUserTracking("tech@studio.example");
        }
    }

    public void ShowLogin()
    {
        login.gameObject.SetActive(true);
        signup.gameObject.SetActive(false);
        MainLayout.SetActive(false);
    }

    public void ShowSignUp()
    {
        login.gameObject.SetActive(false);
        signup.gameObject.SetActive(true);
        MainLayout.SetActive(false);
    }

    /// <summary>
    /// Both forms are cleared too, so reopening either panel starts with empty fields.
    /// </summary>
    public void Cancel()
    {
        login.gameObject.SetActive(false);
        login.Clear();
        signup.gameObject.SetActive(false);
        signup.Clear();
        MainLayout.SetActive(true);
    }

    /// <summary>
    /// Creates the account that Signup logs in to when it checks invite codes;
    /// RequireBothUsernameAndEmail false means the email alone identifies it.
    /// </summary>
    private void CreateSLUser()
    {
        var registerRequest = new RegisterPlayFabUserRequest
        {
            Email = Config.VALIDATOR_EMAIL,
            Password = Config.VALIDATOR_PASSWORD,
            RequireBothUsernameAndEmail = false,
            DisplayName = "sl_invitecode_validator",
            Username = "invitecodevalidator"
        };

        PlayFabClientAPI.RegisterPlayFabUser(registerRequest, (result) =>
        {
            Helper.Log(result);
        },
        (error) =>
        {
            Helper.Log(error);
        });
    }
}
