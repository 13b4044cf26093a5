/*
 * Connects the game to Facebook and fills a shared friend map for the challenge panel. Awake
 * either refreshes the token of an already initialized SDK or initializes it. InitCallback, when
 * already logged in, and the login path both end in FetchFriendsList, which asks the Graph API for
 * friends and then calls SwitchToFriendsPanel. Login stores the token in preferences and links it
 * to the PlayFab account before fetching. The serializable classes mirror the shape of the Graph
 * friends response so JsonUtility can fill them by field name.
 */
using UnityEngine;
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine.Analytics;

/// <summary>
/// JsonUtility fills these public fields by matching JSON key names, so the field names must stay
/// exactly as the keys in the response; absent keys leave default values.
/// </summary>
[System.Serializable]
public class Data
{
	public int height;
	public bool is_silhouette;
	public string url;
	public int width;
}

[System.Serializable]
public class Picture
{
	public Data data;
}

[System.Serializable]
public class Datum
{
	public string id;
	public string first_name;
	public Picture picture;
}

[System.Serializable]
public class Cursors
{
	public string before;
	public string after;
}

[System.Serializable]
public class Paging
{
	public Cursors cursors;
}

[System.Serializable]
public class Summary
{
	public int total_count;
}

[System.Serializable]
public class FBResponseData
{
	public List<Datum> data;
	public Paging paging;
	public Summary summary;
}


public class FBController : MonoBehaviour {

	public ChallengeFriendsPanel friendsPanel;
	public GameObject deckSelector;
	/// <summary>
	/// Friend id to first name, shared statically across instances; Awake replaces it with an empty
	/// map, so each new controller starts with no friends.
	/// </summary>
	public static Dictionary<string, string> facebookFriendsList;
	public GameObject msgWindowPrefab;

	protected GameObject mainRoot;
	// Use this for initialization
	void Start () {
		mainRoot = GameObject.Find("Main");
	}

	void Awake(){
		// An initialized SDK means FB.Init already ran earlier, so only the token is refreshed and
		// the second check skips Init.
		if(FB.IsInitialized){
			FB.Mobile.RefreshCurrentAccessToken(RefreshCallback);
		}

		if(!FB.IsInitialized){
			FB.Init(InitCallback);
		}

		facebookFriendsList = new Dictionary<string, string>();
	}

	private void InitCallback(){
		FB.ActivateApp();
		Helper.Log("FB is initialized...");

		if(FB.IsLoggedIn){
			Helper.Log("Already logged in....");
			FetchFriendsList();
		}
	}

	private void RefreshCallback(IAccessTokenRefreshResult result){
		Helper.Log("Got refresh Callback.......");
		if(FB.IsLoggedIn){
			Helper.Log("Old access token present......" + PlayerPrefs.HasKey(GameManager.FACEBOOK_ACCESS_TOKEN));
			Helper.Log("Current Access Token present......." + (result.AccessToken != null));
		}
	}

	public void LoginFacebook(){
		Helper.Log("Login in to facebook....");
		List<string> permsList = new List<string> ();
		permsList.Add ("public_profile");
		permsList.Add ("email");
		permsList.Add ("user_friends");
		FB.LogInWithReadPermissions(permsList, AuthCallback);
	}

	private void AuthCallback(ILoginResult result){
		// On success the token is saved under the preference key and sent to PlayFab; friends are
		// fetched only after the link succeeds, while a link error is shown in a message window
		// and stops there.
		if(FB.IsLoggedIn){
			Helper.SetPreference(GameManager.FACEBOOK_ACCESS_TOKEN, AccessToken.CurrentAccessToken.TokenString);

			PlayFab.ClientModels.LinkFacebookAccountRequest request = new PlayFab.ClientModels.LinkFacebookAccountRequest();
			request.AccessToken = AccessToken.CurrentAccessToken.TokenString;
			request.ForceLink = true;
			PlayFab.PlayFabClientAPI.LinkFacebookAccount(request, 
			                                             (PlayFab.ClientModels.LinkFacebookAccountResult response) =>{
				Helper.Log("Linked facebook account to Playfab");
				
				UnityEngine.Analytics.Experimental.AnalyticsEvent.UserSignup("Facebook");


				FetchFriendsList();
			}, 
			(PlayFab.PlayFabError error) =>{
				Helper.ShowMessage(mainRoot, msgWindowPrefab, error.ToString());
			});
			
		}else{
			Helper.Log("User cancelled login");
		}
	}


	#region Request Friends
	public void RequestChallenge(){
		List<string> friends =null;
		string appName = string.Empty, text = string.Empty;
		string toUserId = string.Empty;
		appName = Config.APP_NAME;
		text = "I only challenge the best! Join Battle of the Valiant Universe NOW, and find out if you can beat me.";

		UnityEngine.Analytics.Experimental.AnalyticsEvent.SocialShare(UnityEngine.Analytics.Experimental.ShareType.Invite, UnityEngine.Analytics.Experimental.SocialNetwork.Facebook);
		FB.AppRequest(text, friends, null, null, null, toUserId, appName, AppRequestCallback);
	}
	
	private void AppRequestCallback (IAppRequestResult result) {
		Helper.Log("AppRequestCallback");
		if(result.Error != null){
			Debug.LogError(result.Error);
			return;
		}
		Helper.Log(result.RawResult);
		
		object cancelled;
		// The result dictionary holds a cancelled key when the dialog was dismissed and a request
		// key when it was sent; if neither is present nothing is logged.
		if(result.ResultDictionary.TryGetValue("cancelled", out cancelled)){
			Helper.Log("Request cancelled");
		}else if(result.ResultDictionary.TryGetValue("request", out cancelled)){
			Helper.Log("Request sent");
		}
	}
	
	private void AppInviteCallback (IAppInviteResult result) {
		if(result.Error != null){
			Debug.LogError("App Invite Error......" + result.Error);
			return;
		}

		Helper.Log(result.RawResult);
		
		object cancelled;
		if(result.ResultDictionary.TryGetValue("cancelled", out cancelled)){
			Helper.Log("Request cancelled");
		}else if(result.ResultDictionary.TryGetValue("request", out cancelled)){
			Helper.Log("Request sent");
		}
	}
	#endregion

	#region Friendlist
	public void FetchFriendsList(){
		Helper.Log("Fetch friends list....");
		if(FB.IsLoggedIn){
			// One Graph call asks for id, first name and a 128 by 128 picture for at most 100
			// friends; when not logged in, the panel is still shown, just without Facebook data.
			string url = "/me/friends?fields=id,first_name,picture.width(128).height(128)&limit=100";
			FB.API(url, HttpMethod.GET, GetFriendsCallback);
		}else{
			SwitchToFriendsPanel();
		}
	}

	private void GetFriendsCallback(IGraphResult result){
		Helper.Log("GetFriendsCallback......");
		if(result.Error != null){
			Debug.LogError(result.Error);
			return;
		}

		// Ids already present are skipped, so a repeated fetch adds only new friends and never
		// throws on a duplicate key.
		FBResponseData data = JsonUtility.FromJson<FBResponseData>(result.RawResult);
		for(int i = 0; i<data.data.Count; i++){
			if (!facebookFriendsList.ContainsKey (data.data [i].id)) {
				facebookFriendsList.Add(data.data[i].id.ToString(), data.data[i].first_name.ToString());
			}
		}
		SwitchToFriendsPanel();
	}

	public void SwitchToFriendsPanel(){
		Helper.Log ("SwitchToFriendsPanel...");
		// The panel opens only after a deck is chosen and outside friends PVP mode; the friend map
		// is handed over only when logged in.
		if(GameManager.PLAY_MODE != GameMode.PVP_FRIENDS && PVPMultiplayer.Instance.isDeckSelected){
			friendsPanel.gameObject.SetActive(true);
			deckSelector.SetActive(false);
			if(FB.IsLoggedIn){
				friendsPanel.InitializeFriendsData(facebookFriendsList);
			}
			friendsPanel.SwitchToFriendsPanel();
		}
	}
	#endregion
}
