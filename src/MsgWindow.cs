/*
 * Message window whose label is copied from msgText every frame, so ShowMessage only needs to set
 * the field. The two-argument form also shows or hides the button. HideWindow deactivates the
 * window and resets PVP flags for logged-in users, while CloseWindow destroys it.
 */
using UnityEngine;
using PlayFab.ClientModels;

public class MsgWindow : MonoBehaviour {
	public UILabel msgLabel;
	public string msgText;
  public UIButton button;
  public UILabel btnLabel;

  void Update() {
    msgLabel.text = msgText;
  }

	public void ShowMessage( string msg ) {
    msgText = msg;
	}

  public void ShowMessage( string msg, string buttonText ) {
    msgText = msg;
    if( string.IsNullOrEmpty(buttonText) ) {
      button.gameObject.SetActive(false);
    }
    else {
      btnLabel.text = buttonText;
      button.gameObject.SetActive(true);
    }
  }

  public void HideWindow() {
    this.gameObject.SetActive(false);
    if( GameManager.PLAYFAB_USER != null ) {
      PVPMultiplayer.Instance.ResetFlags();
    }
  }

	public void CloseWindow() {
		NGUITools.Destroy( this.gameObject );
  }

}
