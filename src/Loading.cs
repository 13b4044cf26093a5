/*
 * Update copies the public flags and text onto whichever child objects are assigned, every frame,
 * so callers set fields and the view follows on the next frame; StartLoading and StopLoading only
 * toggle the whole object.
 */
using UnityEngine;

/// <summary>
/// Loading indicator: shows the text, background, spinner and bar that its flags ask for.
/// </summary>
public class Loading : MonoBehaviour {
	public bool showText;
	public bool showBackground;
	public bool showSprite;
	public bool showLoadingBar;
	public string loadingText;
	public int loadingBarPercent;

	public UILabel label;
	public GameObject background;
	public GameObject sprite;
	public UISprite loadingBar;

	void Update() {
		if( label != null ) {
			label.gameObject.SetActive( showText );
			label.text = loadingText;
		}
		if( background != null ) background.SetActive( showBackground );
		if( sprite != null ) sprite.SetActive( showSprite );
		if( loadingBar != null ) {
			loadingBar.gameObject.SetActive( showLoadingBar );
			// A percent of 45 becomes a fill of 0.45.
			loadingBar.fillAmount = loadingBarPercent / 100f;
		}
	}

	public void StartLoading() {
		gameObject.SetActive( true );
	}

	public void StopLoading() {
		gameObject.SetActive( false );
	}
}
