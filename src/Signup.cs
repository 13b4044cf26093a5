/*
 * Checks the signup form and registers a new PlayFab account. Submit validates every field and
 * starts the loader. When invite-only signup is on, it first logs in to the validator account and
 * runs the validateInviteCode cloud script, and PerformSignup runs only if the code is accepted.
 * PerformSignup registers the user, stores the session, links the device, asks for the starter
 * bundle and fetches the user record. After that a welcome message shows for five seconds and the
 * hands-on tutorial loads. Any PlayFab error stops the loader and shows a message window.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Analytics.Experimental;

public class Signup : MonoBehaviour
{
    public UILabel email;
    public UILabel screenName;
    public UIInput passwordInput;
    public UIToggle termsOfA;
    public UILabel emailErrorIndicator;
    public UILabel pwdErrorIndicator;
    public UILabel screenNameErrorIndicator;
    public UISprite termsOfAErrorIndicator;
    public UILabel inviteCode;
    public UILabel inviteCodeErrorIndicator;
    public GameObject inviteCodeGameObject;
    public AudioTransition audioHandler;
    public GameObject loaderPrefab;
    public GameObject msgWindowPrefab;
    public MsgWindow tutWindow;
    public Color okLabelColor;
    public GameObject mainRoot;
    public GameObject photonManager;

    private Loading loader;
    /// <summary>
    /// Last invite code the server accepted; a retry with the same code skips the cloud check, and
    /// this value is passed to the starter bundle script.
    /// </summary>
    private string validatedCode;

    void Start()
    {
        mainRoot = GameObject.Find("Main");
        inviteCodeGameObject.SetActive(Config.INVITE_ONLY_SIGNUP);
        loader = Helper.GetLoadingAnimation(mainRoot, loaderPrefab);
        // The loader is created once and hidden here, so later steps only start and stop it.
        loader.StopLoading();
    }

    public void Submit()
    {
        // isValid colours every indicator before it returns, so all the bad fields are marked at
        // once.
        if (!isValid()) { return; }
        Helper.Log("saving values");
        loader.StartLoading();

        // Validate invite code first before performing signup
        if (Config.INVITE_ONLY_SIGNUP)
        {
            // Login to validator account
            var validatorLogin = new LoginWithEmailAddressRequest
            {
                Email = Config.VALIDATOR_EMAIL,
                Password = Config.VALIDATOR_PASSWORD
            };

            // ValidateInviteCode runs only after the validator login succeeds; a failed login goes
            // straight to DisplayErrorMessage.
            PlayFabClientAPI.LoginWithEmailAddress(validatorLogin, ValidateInviteCode, DisplayErrorMessage);
        }
        else
        {
            PerformSignup();
        }
    }

    private void PerformSignup()
    {
        // The email is lowercased, so addresses that differ only in case register the same way;
        // the screen name serves as both display name and username.
        var registerRequest = new RegisterPlayFabUserRequest
        {
            Email = email.text.ToLower(),
            Password = passwordInput.value,
            RequireBothUsernameAndEmail = false,
            DisplayName = screenName.text,
            Username = screenName.text
        };

        PlayFabClientAPI.RegisterPlayFabUser(registerRequest, (registration) =>
        {
            AnalyticsEvent.UserSignup("Playfab");
            // store new session
            GameManager.StoreSession(registration.SessionTicket);
            GameManager.LinkDeviceToPlayfabAccount();

            // Update starter bundle claims
            var starterBundleRequest = new ExecuteCloudScriptRequest()
            {
                FunctionName = "grantStarterBundle",
                FunctionParameter = new { inviteCode = validatedCode }
            };

            // The bundle request is not awaited: FetchAndSetPlayFabUser below starts at once, and
            // a bundle failure only shows an error, without stopping the welcome flow.
            PlayFabClientAPI.ExecuteCloudScript(starterBundleRequest, (response) =>
            {
                var result = (PlayFab.Json.JsonObject)response.FunctionResult;
                // The claimed-bundle preference is set only when the script reports succeeded as
                // true.
                if (response.FunctionResult != null && (bool)result["succeeded"])
                {
                    Helper.SetPreference(GameManager.PREFKEY_CLAIMED_STARTER_BUNDLE, 1);
                }
            },
            (err) =>
            {
                Helper.ShowPlayFabError(err, mainRoot, msgWindowPrefab);
            });

            // On success the welcome window follows; on failure DisplayErrorMessage stops the
            // loader.
            GameManager.FetchAndSetPlayFabUser(ShowWelcomeMessage, DisplayErrorMessage);
        }, DisplayErrorMessage);
    }

    private void ShowWelcomeMessage()
    {
        StartCoroutine(ShowWelcomeMessageTimedWindow());
    }

    private IEnumerator ShowWelcomeMessageTimedWindow()
    {
        loader.StopLoading();
        tutWindow.gameObject.SetActive(true);
        tutWindow.ShowMessage(Config.NEW_USER_WELCOME_MSG);        
        // The welcome window stays up for five seconds before the tutorial level loads.
        yield return new WaitForSeconds(5f);
        LoadNextLevel();
    }

    public void LoadNextLevel()
    {
        // Returns early for the validator account, so a validator session never enters the
        // tutorial.
        if (GameManager.PLAYFAB_USER.PrivateInfo.Email == "validator@studio.example") { return; } // don't load level if logged in user is the validator account
        // The new-user flag is set before the level load starts.
        GameManager.IS_NEW_USER = true;
        ResourceManager resourceManager = GameObject.Find("Resource Manager").GetComponent<ResourceManager>();
        resourceManager.UpdateAndLoadNextLevel("Tutorial Hands-On");
        photonManager.SetActive(true);
    }

    private void ValidateInviteCode(LoginResult validatorLogin)
    {
        // The same code as the last accepted one goes straight to signup, without running the
        // cloud script again.
        if (!string.IsNullOrEmpty(validatedCode) && inviteCode.text == validatedCode)
        {
            PerformSignup();
            return;
        }

        var request = new ExecuteCloudScriptRequest
        {
            FunctionName = "validateInviteCode",
            FunctionParameter = new { inviteCode = inviteCode.text }
        };

        PlayFabClientAPI.ExecuteCloudScript(request, (result) =>
        {
            var jsonResult = (PlayFab.Json.JsonObject)result.FunctionResult;
            // A null FunctionResult means the script gave nothing usable: the raw result is logged
            // and the loader stopped, and the user sees no message.
            if (jsonResult == null)
            {
                loader.StopLoading();
                Debug.LogError(PlayFab.Json.JsonWrapper.SerializeObject(result));
                return;
            }
            if ((bool)jsonResult["succeeded"])
            {
                Helper.Log("Invite code validated");
                validatedCode = inviteCode.text;
                PerformSignup();
            }
            else
            {
                loader.StopLoading();
                // show message
                var errorMessage = (string)((PlayFab.Json.JsonObject)jsonResult["error"])["message"];
                Helper.ShowMessage(mainRoot, msgWindowPrefab, errorMessage);
            }
        }, DisplayErrorMessage);
    }

    private void DisplayErrorMessage(PlayFabError err)
    {
        loader.StopLoading();
        Helper.ShowPlayFabError(err, mainRoot, msgWindowPrefab);
    }

    private bool isValid()
    {
        var valid = true;

        var emailCheck = Regex.IsMatch(email.text, @"^[\w!#$%&'*+\-/=?\^_`{|}~]+(\.[\w!#$%&'*+\-/=?\^_`{|}~]+)*@((([\-\w]+\.)+[a-zA-Z]{2,4})|(([0-9]{1,3}\.){3}[0-9]{1,3}))$");

        if (string.IsNullOrEmpty(email.text) || !emailCheck)
        {
            emailErrorIndicator.color = Color.red;
            valid = false;
        }
        else
        {
            emailErrorIndicator.color = okLabelColor;
        }

        if (string.IsNullOrEmpty(screenName.text))
        {
            screenNameErrorIndicator.color = Color.red;
            valid = false;
        }
        else
        {
            screenNameErrorIndicator.color = okLabelColor;
        }

        // The password must be 6 to 100 characters long, both limits included; e.g. 5 characters
        // fails and 6 passes.
        if (passwordInput.value.Length < 6 || passwordInput.value.Length > 100)
        {
            pwdErrorIndicator.color = Color.red;
            valid = false;
        }
        else
        {
            pwdErrorIndicator.color = okLabelColor;
        }

        if (Config.INVITE_ONLY_SIGNUP)
        {
            // The invite field is checked only in invite-only mode, the same mode in which Start
            // shows it.
            if (inviteCode.text == string.Empty)
            {
                inviteCodeErrorIndicator.color = Color.red;
                valid = false;
            }
            else
            {
                inviteCodeErrorIndicator.color = okLabelColor;
            }
        }

        if (!termsOfA.value)
        {
            termsOfAErrorIndicator.color = Color.red;
            valid = false;
        }
        else
        {
            termsOfAErrorIndicator.color = okLabelColor;
            // This runs during validation, so it happens even when other fields fail and the
            // signup does not go ahead.
            termsOfA.GetComponentInChildren<UIButton>().enabled = false;
        }

        return valid;
    }

    /// <summary>
    /// Only the text fields are reset; the terms toggle and the indicator colours keep their state.
    /// </summary>
    public void Clear()
    {
        email.text = string.Empty;
        passwordInput.value = string.Empty;
        screenName.text = string.Empty;
        inviteCode.text = string.Empty;
    }

    public void ShowTerms()
    {
        Application.OpenURL("http://studio.example/terms/");
    }

    public void ShowPrivacyPolicy()
    {
        Application.OpenURL("http://studio.example/privacy/");
    }
}
