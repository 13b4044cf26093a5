/*
 * Drives one friend row in the challenge list: the two SetValues overloads fill it from Steam or
 * Facebook data, and a click toggles its highlight sprite. The panel's previousSelected holds the
 * single highlighted sprite, so selecting this row turns the last one off and reports this row's
 * PlayFab id to the panel.
 */
using UnityEngine;
using Steamworks;

public class ChallengeFriendData : MonoBehaviour {
	public string name;
	public CSteamID id;
	public string facebookID;
	public string playfabID;

	public ChallengeFriendsPanel panel;

	public UILabel nameLbl;

	public UILabel statusLabel;

	public UITexture profilePic;

	public GameObject online;

	public GameObject offline;

	public UISprite selected;
	private bool clicked;

	public void OnClick(){
		Helper.Log("Clicked.......!!!!");
		if(panel.previousSelected != selected){
			if(panel.previousSelected != null){
				panel.previousSelected.gameObject.SetActive(false);
			}
			selected.gameObject.SetActive(true);
			panel.previousSelected = selected;
			panel.OnFriendBtnClick(playfabID);
		}
		else{
			// Clicking the highlighted row again clears the selection and leaves invite enabled
			// and challenge disabled.
			panel.previousSelected = null;
			panel.selectedId = null;
			selected.gameObject.SetActive(false);
			clicked = false;
			panel.ToggleInviteButton(true);
			panel.ToggleChallengeButton(false);
		}
	}

	public void SetValues(string name,CSteamID id,EPersonaState state,Texture2D steamProfilePic,string playfabId ){
		this.id = id;
		nameLbl.text = name;
		profilePic.mainTexture = steamProfilePic;
		playfabID = playfabId;
	}

	public void  SetValues(string id,string name,Texture fbProfilePic,string playfabId){
		facebookID = id;
		nameLbl.text = name;
		profilePic.mainTexture = fbProfilePic;
		playfabID = playfabId;
	}

}
