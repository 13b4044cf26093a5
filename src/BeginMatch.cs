using UnityEngine;

public class BeginMatch : MonoBehaviour {
    /*
     * This class starts the game through the multiplayer manager
     */
    public void StartGame()
    {
        // Delegates directly to the shared singleton; no scene-local state involved.
        PVPMultiplayer.Instance.StartGame();
    }
}
