using UnityEngine;

public class HideMessages : MonoBehaviour {
	/*
	 * This class hides messages five seconds after they are shown
	 */
	private void OnEnable() {
		// Re-enabling schedules a fresh five-second hide each time the message is shown.
		Invoke ("HideMsg", 5.0f);
	}

	public void HideMsg() {
		gameObject.SetActive (false);
	}
}
