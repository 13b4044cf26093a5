using UnityEngine;

public class MenuButton : MonoBehaviour {
	/*
 * This class handles a custom button component on NGUI widgets.
 * When pressed, it calls OnButton on the assigned MenuHandler
 * with this button's message string.
 *
 */
	
	public MenuHandler menuHandler;
	public string message;

	/// <summary>
	/// NGUI sends OnPress on both press and release; only the press edge fires the handler.
	/// </summary>
	void OnPress(bool isPressed) {
		if (isPressed) {
			menuHandler.OnButton(message);
		}
	}
}
