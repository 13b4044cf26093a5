/*
 * Runs the challenge-a-friend screen. Facebook friends are mapped to PlayFab ids, filtered to
 * those online by CloudScript, and shown as rows, and the chosen row's PlayFab id is checked for
 * availability before it goes to PVPMultiplayer. The flow runs InitializeFriendsData, then
 * GetUserOnlineFriends, then CreateFacebookFriendsButtons, each started from the previous step's
 * callback, so rows appear only after all of those network calls return. The steps share state
 * through the facebookPlayfabIdPair, facebookToPlayfabId and selectedId fields. While enabled, the
 * panel listens to PVPMultiplayer events and shows waiting, timeout, acceptance and rejection
 * messages in statusPanel.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Analytics.Experimental;
using Steamworks;
using System.Collections.Generic;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;
using System.Linq;

public class ChallengeFriendsPanel : MonoBehaviour {

	public GameObject playSelector;
	public GameObject deckSelectionObject;
	public GameObject friendsBtnPrefab;
	public GameObject fbUserPrefab;

	public UIButton inviteButton;

	public GameObject fbLoginButton;
	public GameObject fbOnlineButton;

	public GameObject message;
	public Transform friendsBtnParent;

	public GameObject steamOnline;

	public UILabel screenTitle;

	public UILabel deckTitle;

	public UILabel connectionMessage;
	
	public GameObject statusPanel;

	public UILabel timerLabel;

	public UIButton challengeButton;

	/// <summary>
	/// PlayFab id of the highlighted friend, or null when none. OnFriendBtnClick sets it, and a
	/// second click on the same row clears it.
	/// </summary>
	public string selectedId;
	private CSteamID steamID;
	private Texture fbFriendImage;
	private Texture2D steamProfilePic;

	public GameObject promptWindowPrefab;
	protected GameObject mainRoot;
	public GameObject loaderPrefab;
	public DeckSelection deckSelection;
	public PlaySelection playSelection;
	public FBController fbController;
	private Loading loader;
	private string roomToJoin;

	/// <summary>
	/// The one highlighted row sprite across all rows. Each row compares itself against it to
	/// decide between select and deselect.
	/// </summary>
	public UISprite previousSelected;

	private bool listGenerated = false;


	/// <summary>
	/// Last response from the Facebook-to-PlayFab lookup. CreateFacebookFriendsButtons walks this
	/// field to build the rows.
	/// </summary>
	private List<FacebookPlayFabIdPair> facebookPlayfabIdPair;
	private List<string> facebookIds,friendPlayfabIds;
	/// <summary>
	/// Maps each linked Facebook id to its PlayFab id. It is rebuilt on each GetUserOnlineFriends
	/// call and read when the rows are built.
	/// </summary>
	private Dictionary<string,string> facebookToPlayfabId;

	/// <summary>
	/// Finds the scene root by name for prompts. The panel starts with invite hidden and challenge
	/// disabled until a friend is picked.
	/// </summary>
	public void Start() {
		mainRoot = GameObject.Find("Main");
		facebookPlayfabIdPair = new List<FacebookPlayFabIdPair>();
		facebookIds = new List<string>();
		friendPlayfabIds = new List<string>();
		facebookToPlayfabId = new Dictionary<string, string>();
		inviteButton.gameObject.SetActive(false);
		ToggleChallengeButton(false);
	}

	void OnEnable(){
		// Marks the play screen as busy each time this panel opens; OnClickBack clears it.
		playSelection.loadingLevel = true;
		// These subscriptions pair with the removals in OnDisable, so a hidden panel stops
		// reacting to match events.
		PVPMultiplayer.Instance.OnWaitingToJoin += DisplayStatusMessage;
		PVPMultiplayer.Instance.OnTimerValue += OnTimerChange;
	}



	public void LogoutFacebook(){
      
		Helper.Log("Logout facebook....");
		// The logout runs only when YES is chosen in the prompt. It then restores the login button
		// and removes all friend rows.
		Helper.ShowPrompt( mainRoot, promptWindowPrefab, "Are you sure you want to logout of Facebook?", delegate() {
			   FB.LogOut();
			  ActivateLoginButton();
		   	 NGUITools.DestroyChildren( friendsBtnParent );

		}, null, "YES", "CANCEL");
	}

	public void ActivateLoginButton(){
		fbLoginButton.SetActive(true);
		fbOnlineButton.SetActive(false);
	}



	/// <summary>
	/// Keys of facebookFriendsList are Facebook ids and values are display names, as read back when
	/// the rows are built. An empty list changes nothing, so the login button stays as it was.
	/// </summary>
	public void InitializeFriendsData(Dictionary<string,string> facebookFriendsList){
		Helper.Log("Initialize friends data....");
		if(facebookFriendsList.Count!=0){
			fbLoginButton.SetActive(false);
			fbOnlineButton.SetActive(true);
			facebookIds =  new List<string>(facebookFriendsList.Keys);

			GetPlayFabIDsFromFacebookIDsRequest fbPlayfabRequest = new GetPlayFabIDsFromFacebookIDsRequest{
				FacebookIDs = facebookIds
			};
			// An empty PlayFab response stops the flow here, and no message is shown.
			PlayFabClientAPI.GetPlayFabIDsFromFacebookIDs(fbPlayfabRequest,response=>{
				facebookPlayfabIdPair = response.Data;
				if(facebookPlayfabIdPair.Count!=0){
					
				    GetUserOnlineFriends(facebookPlayfabIdPair,facebookFriendsList);
				}
			},error=>{
				Helper.Log(error);
			});
		}
	}

	public void GetUserOnlineFriends(List<FacebookPlayFabIdPair> facebookPlayfabIdPair,
		Dictionary<string,string> facebookFriendsList){
		Helper.Log("Get user online friends....");
		// The id collections are cleared first, so a repeated call does not mix in the previous
		// friend list.
		facebookIds.Clear();
		facebookToPlayfabId.Clear();
		friendPlayfabIds.Clear();
		for(int i=0;i<facebookPlayfabIdPair.Count;i++){
			Debug.Log(facebookPlayfabIdPair[i].PlayFabId);
			// Facebook friends with no linked PlayFab account come back with a null PlayFabId and
			// are skipped. Dictionary.Add throws if the same Facebook id appears twice.
			if(facebookPlayfabIdPair[i].PlayFabId!=null){
				friendPlayfabIds.Add(facebookPlayfabIdPair[i].PlayFabId);
                facebookIds.Add(facebookPlayfabIdPair[i].FacebookId);
				facebookToPlayfabId.Add(facebookPlayfabIdPair[i].FacebookId,facebookPlayfabIdPair[i].PlayFabId);
			}
		}
		Helper.Log("Friend playfab ids count"+friendPlayfabIds.Count);
		ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest{
			FunctionName = "getUserOnlineFriends",
			FunctionParameter= friendPlayfabIds
		};
		PlayFabClientAPI.ExecuteCloudScript(request,response=>{
			if(response.FunctionResult!=null){
				Helper.Log("Response........"+response.FunctionResult.ToString());
				// JsonUtility maps the JSON onlineFriends array into the OnlineFriends field of
				// the same name.
				OnlineFriends onlineFriends = JsonUtility.FromJson<OnlineFriends>(response.FunctionResult.ToString());
				Helper.Log("Online friends..."+onlineFriends);
				if(onlineFriends!=null){
					CreateFacebookFriendsButtons(facebookFriendsList,onlineFriends);
				}
			}else{
				// A null CloudScript result is shown to the player as having no Facebook friends
				// online.
				Helper.Log("No Online Friends");
				message.SetActive(true);
				message.GetComponentInChildren<UILabel>().text = "You don’t have any Facebook friends online. Share the game via the App Store and have your friends connect their Facebook.";
				Analytics.CustomEvent("Challenge:Friend:Error:NO_FRIENDS_ONLINE_FACEBOOK");
				ToggleChallengeButton(false);
			}
		},error=>{
			Helper.Log(error);
		});

	}

	public void CreateFacebookFriendsButtons(Dictionary<string,string> facebookFriendsList,
		OnlineFriends onlineFriends){
		Helper.Log("CreateFacebookFriendsButtons.....");
		// Old rows are removed before the null check, so a null friend list leaves the list empty.
		NGUITools.DestroyChildren( friendsBtnParent ); 

		if(facebookFriendsList == null){
			return;
		}
		if(onlineFriends.onlineFriends.Count==0){
			Helper.Log("No Online Friends");
			message.SetActive(true);
			message.GetComponentInChildren<UILabel>().text = "You don’t have any Facebook friends online. Share the game via the App Store and have your friends connect their Facebook.";
			Analytics.CustomEvent("Challenge:Friend:Error:NO_FRIENDS_ONLINE_FACEBOOK");
			ToggleChallengeButton(false);
		}else{
		// Rows are built only for pairs whose PlayFab id is in the online list. Each row waits for
		// its 128×128 Graph picture, so rows arrive in response order rather than list order.
		foreach(FacebookPlayFabIdPair idPair in facebookPlayfabIdPair){
			if(onlineFriends.onlineFriends.Contains(idPair.PlayFabId)){
					FB.API(GraphUtil.GetPictureQuery(idPair.FacebookId, 128, 128)	, HttpMethod.GET, delegate (IGraphResult result) {
						// A Graph error or a missing texture drops that friend's row entirely.
						if (result.Error != null) {
							Debug.LogError(result.Error);
							return; 
						}
						if (result.Texture == null) {
							Helper.Log("PlayerPictureCallback: No Texture returned");
							return;
						}
						fbFriendImage = result.Texture;
						GameObject obj  = Instantiate(fbUserPrefab) as GameObject;
						obj.transform.parent = friendsBtnParent;
						obj.transform.localScale = Vector3.one;
						obj.GetComponent<ChallengeFriendData>().panel = this;
						obj.GetComponent<ChallengeFriendData>().SetValues(idPair.FacebookId,facebookFriendsList[idPair.FacebookId],fbFriendImage,facebookToPlayfabId[idPair.FacebookId]);
						// Marks the row online when its PlayFab id is found in the online list,
						// and turns the offline marker off.
						for(int i=0;i<onlineFriends.onlineFriends.Count;i++){
							if(onlineFriends.onlineFriends[i] == facebookToPlayfabId[idPair.FacebookId]){
								obj.GetComponent<ChallengeFriendData>().online.SetActive(true);
								obj.GetComponent<ChallengeFriendData>().offline.SetActive(false);
								break;
							}
						}
				
				// Re-enabling the UIGrid after each added row makes it lay the rows out again.
				friendsBtnParent.GetComponent<UIGrid>().enabled = true;
				
					});
		    }
		}
       }
	}

    /// <summary>
    /// Called by a row's OnClick with its PlayFab id. It enables both buttons and wiggles the
    /// challenge button.
    /// </summary>
    public void OnFriendBtnClick(string id){
		Analytics.CustomEvent("Challenge:Friend:Selected");
    	selectedId = id;
		Helper.Log("Current Player ="+selectedId);

		ToggleChallengeButton(true);
		ToggleInviteButton(true);
		StartCoroutine( ParticleEffects.WiggleNotUpsideDown( challengeButton.gameObject, 0.6f ) );
         
    }

	public void ToggleInviteButton(bool enable) {
		inviteButton.isEnabled = enable;
	}
	public void ToggleChallengeButton(bool enable) {
		challengeButton.isEnabled = enable;
	}

	public void Invite(){
		Analytics.CustomEvent("Challenge:Invite");
		fbController.RequestChallenge();
	}
	
	
	/// <summary>
	/// Sends a Steam invite to steamID and shows a confirmation in the shared message popup.
	/// </summary>
	void InviteSteamUserToGame(){
		AnalyticsEvent.SocialShare( ShareType.Invite, "Steam" );
		SteamFriends.InviteUserToGame(steamID, "I only challenge the best! Join Battle of the Valiant Universe NOW, and find out if you can beat me.");
		message.SetActive(true);
		message.GetComponentInChildren<UILabel>().text = "We sent an invite to your friend.";
	}



	/// <summary>
	/// Asks the getUserStatus CloudScript whether selectedId can take a challenge. PVPMultiplayer
	/// leaves the current room with that id only when the result is true.
	/// </summary>
	public void ChallengeFriend(){
		Analytics.CustomEvent("Challenge:Challenge");
		ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest(){
			FunctionName = "getUserStatus",
			FunctionParameter = new{
				id = selectedId
			}
		};
		PlayFabClientAPI.ExecuteCloudScript(request,response=>{
			Debug.Log(response.FunctionResult);
			// The CloudScript result is compared as text to "true"; any other value, such as
			// false or none, is shown as the friend being busy.
			if(response.FunctionResult != null && response.FunctionResult.ToString().ToLower().Equals("true")){
			    PVPMultiplayer.Instance.LeaveCurrentRoom( selectedId );
			}else{
				message.SetActive(true);
				message.GetComponentInChildren<UILabel>().text = "Your friend is in the middle of the game and can’t accept your challenge right now. Challenge another friend.";
				Analytics.CustomEvent("Challenge:Friend:Error:FRIEND_NOT_ACCEPTING_CHALLENGES");
			}
		},error=>{
			Helper.Log(error);
		});
	}


	/// <summary>
	/// Undoes the friends screen. It deselects the deck in PVPMultiplayer and on the deck screen,
	/// drops all rows and brings back the selection screens and titles. Hiding this panel last
	/// fires OnDisable, which removes the event handlers.
	/// </summary>
	public void OnClickBack(){
		Analytics.CustomEvent("Challenge:Back");
		PVPMultiplayer.Instance.DeckSelected(false);
		NGUITools.DestroyChildren( friendsBtnParent );
		playSelector.SetActive(true);
		deckSelectionObject.SetActive(true);
		screenTitle.gameObject.SetActive(true);
		deckTitle.gameObject.SetActive(true);
		this.gameObject.SetActive(false);
		playSelection.loadingLevel = false;
		deckSelection.DeselectDeck();
	}

	/// <summary>
	/// Handler for OnWaitingToJoin. It reads PVPMultiplayer's static flags in a fixed order, and
	/// several branches can run in one call, with a later branch overwriting the earlier message
	/// text. Each branch that consumes a flag resets it, so the same message does not repeat on the
	/// next event.
	/// </summary>
	void DisplayStatusMessage(){
		statusPanel.SetActive(true);
		// The wait flag is cleared here, so the waiting text appears once per challenge.
		if(PVPMultiplayer.wait){
			connectionMessage.text = "Waiting for your so-called \"friend\" to accept the challenge...";
			timerLabel.gameObject.SetActive(true);
			statusPanel.transform.GetChild(1).GetChild(5).gameObject.SetActive(false);
			timerLabel.text = "00:00";
			PVPMultiplayer.wait = false;
		}
		// On timeout, a negative timer with no acceptance stops the timer and resets it to 60.
		// HideMessages is attached now and removed 5 seconds later, because Invoke calls
		// RemoveHideMessage by name, so that method must keep its name.
		if(PVPMultiplayer.timerVal<0 && !PVPMultiplayer.challengeAccepted){
			connectionMessage.text = "Looks like your friend is getting a coffee... your challenge timed out. We suggest you find someone else to play the game with!";
			timerLabel.gameObject.SetActive(false);
			statusPanel.transform.GetChild(1).GetChild(5).gameObject.SetActive(true);
			statusPanel.AddComponent<HideMessages>();
			PVPMultiplayer.startTimer = false;
			PVPMultiplayer.timerVal = 60;
			Invoke("RemoveHideMessage",5.0f);
		}
		// Acceptance resets the timer to 60 and turns startTimer on.
		if(PVPMultiplayer.challengeAccepted){
			connectionMessage.text = "Game on! Accept nothing but victory!";
			timerLabel.gameObject.SetActive(true);
			statusPanel.transform.GetChild(1).GetChild(5).gameObject.SetActive(false);
			timerLabel.text = "00:00";
			PVPMultiplayer.timerVal = 60;
			PVPMultiplayer.startTimer = true;
		}
		// Rejection clears kickedFromRoom and PVPMultiplayer's flags, stops the timer, and uses
		// the same 5-second HideMessages pattern as the timeout.
		if(PVPMultiplayer.kickedFromRoom){
			connectionMessage.text = "OUCH! Your game challenge has been rejected. Challenge another friend.";
			timerLabel.gameObject.SetActive(false);
			statusPanel.transform.GetChild(1).GetChild(5).gameObject.SetActive(true);
			statusPanel.AddComponent<HideMessages>();
			PVPMultiplayer.startTimer = false;
			PVPMultiplayer.kickedFromRoom = false;
			PVPMultiplayer.Instance.ResetFlags();
			PVPMultiplayer.timerVal = 60;
			Invoke("RemoveHideMessage",5.0f);
		}
		if(PVPMultiplayer.Instance.rejectOtherChallenges){
            Helper.Log("Reject Challenges Popup");
			PVPMultiplayer.Instance.rejectOtherChallenges = false;
			connectionMessage.text = "You can pick only one challenge at the time. You must reject other challenges in order to accept this one.";
			timerLabel.gameObject.SetActive(false);
			statusPanel.transform.GetChild(1).GetChild(5).gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Runs 5 seconds after a timeout or rejection message and destroys the HideMessages component
	/// added then.
	/// </summary>
	public void RemoveHideMessage(){
		Destroy(statusPanel.GetComponent<HideMessages>());
	}

	public void SwitchToFriendsPanel(){
		playSelector.SetActive(false);
		screenTitle.gameObject.SetActive(false);
		deckTitle.gameObject.SetActive(false);
	}

	public void HideStatusMessage(){
		statusPanel.SetActive(false);
	}

	/// <summary>
	/// Handler for OnTimerValue. Values under 10 get a leading zero, so 7 shows as 00:07 and 42
	/// shows as 00:42.
	/// </summary>
	void OnTimerChange(float val){
		if(val>=10){
		timerLabel.text = "00:"+val.ToString();}
		else{
		timerLabel.text = "00:0"+val.ToString();}
	}

	public void HideInviteMessage() {
		message.SetActive( false );
	}

	/// <summary>
	/// Removes the handlers that OnEnable added.
	/// </summary>
	void OnDisable(){
		PVPMultiplayer.Instance.OnWaitingToJoin -= DisplayStatusMessage;
		PVPMultiplayer.Instance.OnTimerValue -= OnTimerChange;
	}
}
