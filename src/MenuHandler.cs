using UnityEngine;

/// <summary>
/// Main menu buttons: each message loads its scene; "Collection" is the DeckBuilder scene.
/// </summary>
public class MenuHandler : MonoBehaviour {
	public void OnButton( string message ) {
		Application.LoadLevel( message == "Collection" ? "DeckBuilder" : message );
	}
}
