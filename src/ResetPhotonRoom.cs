/*
 * Calls GameEnd on the shared PVPMultiplayer instance when ResetRooom runs.
 */
using UnityEngine;

public class ResetPhotonRoom : MonoBehaviour {

	public void ResetRooom() {
		PVPMultiplayer.Instance.GameEnd();
		
	}
}
