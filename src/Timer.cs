using UnityEngine;

/// <summary>
/// Counts interval seconds while not paused, once, then sends its message to its own object; with
/// allowWarning the warning message goes out once warningTime or less is left. Start restarts it.
/// </summary>
public class Timer : MonoBehaviour {
	public float interval;
	public bool allowWarning;
	public float warningTime;
	public bool pause;
	public string message;
	public string warningMessage;

	private float elapsed;
	private bool running;
	private bool warned;

	public float theTimer {
		get { return elapsed; }
		set { elapsed = value; }
	}

	public void Start() {
		elapsed = 0f;
		warned = false;
		running = interval > 0f;
	}

	void Update() {
		if( !running || pause ) return;
		elapsed += Time.deltaTime;
		if( allowWarning && !warned && interval - elapsed <= warningTime ) {
			warned = true;
			if( !string.IsNullOrEmpty( warningMessage ) ) SendMessage( warningMessage, SendMessageOptions.DontRequireReceiver );
		}
		if( elapsed >= interval ) {
			running = false;
			if( !string.IsNullOrEmpty( message ) ) SendMessage( message, SendMessageOptions.DontRequireReceiver );
		}
	}
}
