// Stand-in for NGUI's tweens (UITweener, TweenScale, TweenAlpha, TweenPosition): each moves its
// value from `from` to `to` over `duration` seconds of the engine clock once enabled or played.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut }
	public Method method = Method.Linear;
	public float duration = 1f;
	private float startTime = -1f;
	private bool forward = true;

	void OnEnable() { startTime = Time.time; }

	public void Play() { forward = true; startTime = Time.time; enabled = true; }
	public void PlayReverse() { forward = false; startTime = Time.time; enabled = true; }

	void Update()
	{
		float t = duration <= 0f ? 1f : Mathf.Clamp01((Time.time - startTime) / duration);
		Apply(forward ? t : 1f - t);
		if (t >= 1f) enabled = false;
	}

	protected abstract void Apply(float factor);
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;
	protected override void Apply(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	protected override void Apply(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }
}

public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;
	protected override void Apply(float factor)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) widget.alpha = Mathf.Lerp(from, to, factor);
	}
}
