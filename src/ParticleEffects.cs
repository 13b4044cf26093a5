/*
 * Plays short visual effects: floating text, particle prefabs loaded from Resources, tweened card
 * scaling, a flight along an arc and an indicator that slides between objects. The static wrapper
 * methods start the matching coroutine on the instance set in Start, so they need a live
 * ParticleEffects whose Start has run. The bare IEnumerator methods can be started by any
 * MonoBehaviour. Several coroutines wait one frame first, then spawn, wait and destroy what they
 * created.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ParticleEffects : MonoBehaviour {

	/// <summary>
	/// Set in Start, so a wrapper called before any instance's Start finds it null.
	/// </summary>
	public static ParticleEffects instance;

	// Use this for initialization
	void Start () {
		instance = this;
	}
	public static GameObject TextEffect(GameObject parent, float textDuration, string text){
		// The Prefabs/Label prefab must carry UILabel, TweenAlpha, TweenScale and TweenPosition,
		// since each is fetched without a null check. Alpha and scale tweens run for a third of
		// textDuration while the label rises 100 units over the full time; for 3 seconds that is 1
		// second of fade and scale and a 3 second rise.
		GameObject textObj = NGUITools.AddChild(parent, Resources.Load("Prefabs/Label", typeof(GameObject)) as GameObject);
		textObj.transform.localPosition = Vector3.zero;
		textObj.transform.rotation = Quaternion.identity;
		textObj.GetComponent<UILabel>().text = text;

		textObj.GetComponent<TweenAlpha>().duration = textDuration / 3f;
		textObj.GetComponent<TweenScale>().duration = textDuration / 3f;
		textObj.GetComponent<TweenPosition>().to = textObj.transform.localPosition + Vector3.up * 100;
		textObj.GetComponent<TweenPosition>().duration = textDuration;
		return textObj;
	}

	public static void TimedTextEffect(GameObject at, float textDuration, string text){
		instance.StartCoroutine(TimedText(at, textDuration, text));
	}

	public static IEnumerator TimedText(GameObject parent, float textDuration, string text){
		GameObject textObj = ParticleEffects.TextEffect(parent, textDuration, text);
		yield return new WaitForSeconds(textDuration);
		GameObject.Destroy(textObj);
	}

	public static void SourceIndicatorEffect(GameObject from, GameObject to, float totalDuration, float explosionDuration, float textDuration, string text){
		instance.StartCoroutine(SourceIndicator(from, to, totalDuration, explosionDuration, textDuration, text));
	}

	public static IEnumerator SourceIndicator(GameObject from, GameObject to, float totalDuration, float explosionDuration, float textDuration, string text){

		yield return null;

		// The indicator stays at the source for totalDuration, then lingers half a second more
		// while the optional explosion at the target starts.
		GameObject sourceIndObject = GameObject.Instantiate(Resources.Load("Prefabs/sourceindicator", typeof(GameObject)), from.transform.position, Quaternion.identity) as GameObject;

		yield return new WaitForSeconds(totalDuration);

		GameObject.Destroy(sourceIndObject, 0.5f);

		// A zero or negative explosionDuration skips the explosion and its wait, going straight to
		// the text.
		if(explosionDuration > 0){
			sourceIndObject = GameObject.Instantiate(Resources.Load("Prefabs/explosion", typeof(GameObject)), to.transform.position, Quaternion.identity) as GameObject;
			GameObject.Destroy(sourceIndObject, explosionDuration);
			yield return new WaitForSeconds(explosionDuration);
		}

		sourceIndObject = ParticleEffects.TextEffect(to, textDuration, text);

		yield return new WaitForSeconds(textDuration);

		GameObject.Destroy(sourceIndObject);

		yield return null;

	}

	public static void MissileEffect(GameObject from, GameObject to, bool isProjectile, float heightFactor, float totalDuration, float explosionDuration, float textDuration, string text){
		instance.StartCoroutine(Missile(from, to, isProjectile, heightFactor, totalDuration, explosionDuration, textDuration, text));
	}

	public static IEnumerator Missile(GameObject from, GameObject to, bool isProjectile, float heightFactor, float totalDuration, float explosionDuration, float textDuration, string text){
		yield return null;

		GameObject sourceIndObject = GameObject.Instantiate(Resources.Load("Prefabs/missile", typeof(GameObject)), from.transform.position, Quaternion.identity) as GameObject;

		bool _running = true;
		float startTime = Time.time;
		// Horizontal distance only, so the arc height grows with how far apart the objects are
		// sideways.
		float displacement = Mathf.Abs(to.transform.position.x - from.transform.position.x);

		while(_running){
			
			// t runs from 0 at launch toward 1 at totalDuration; both end positions are re-read
			// each frame, so the flight follows objects that move.
			float t = (Time.time - startTime) / totalDuration;
			Vector3 nextPos = Vector3.Lerp(from.transform.position, to.transform.position, t);
			
			if(isProjectile){
				// Sin(pi t) is 0 at both ends and 1 at the midpoint; with a 4 unit gap and
				// heightFactor 0.5 the peak is 2 units above the straight line.
				float normalHeight = displacement * heightFactor * Mathf.Sin(Mathf.PI * t);
				nextPos += Vector3.up * normalHeight;
			}
			
			// Facing the next point before moving there keeps the object pointed along its path.
			sourceIndObject.transform.LookAt(nextPos);
			
			sourceIndObject.transform.position = nextPos;
			
			// The check follows the move, so the last frame is drawn with t past 1, which Lerp
			// clamps to the target.
			if(Time.time > startTime + totalDuration)
				_running = false;
			
			yield return null;
		}

		GameObject.Destroy(sourceIndObject);

		if(explosionDuration > 0){
			sourceIndObject = GameObject.Instantiate(Resources.Load("Prefabs/explosion", typeof(GameObject)), to.transform.position, Quaternion.identity) as GameObject;
			// The explosion object lives 3 seconds regardless, while the coroutine waits only
			// explosionDuration before the text.
			GameObject.Destroy(sourceIndObject, 3);
			yield return new WaitForSeconds(explosionDuration);
		}
		if(textDuration > 0){
			sourceIndObject = ParticleEffects.TextEffect(to, textDuration, text);

			yield return new WaitForSeconds(textDuration);

			GameObject.Destroy(sourceIndObject);
		}
		yield return null;
	}

	public static void CardPlayEffect(GameObject card, float scale, float totalDuration, float scaleDuration, float glowDuration){
		instance.StartCoroutine(CardPlay(card, scale, totalDuration, scaleDuration, glowDuration));
	}

	public static IEnumerator CardPlay(GameObject card, float scale, float totalDuration, float scaleDuration, float glowDuration){
		yield return null;

		Vector3 startScale = card.transform.localScale;
		Vector3 endScale = startScale * scale;
		
		// An existing TweenScale is reused and overwritten; the same component later plays in
		// reverse at half duration, shrinking the card back to its start scale.
		TweenScale scaler = card.GetComponent<TweenScale>();
		if(scaler == null){
			scaler = card.AddComponent<TweenScale>();
		}
		scaler.from = startScale;
		scaler.to = endScale;
		scaler.duration = scaleDuration;
		scaler.method = UITweener.Method.EaseOut;
		scaler.Play();
		yield return new WaitForSeconds(scaleDuration);


		// A ring spawns at the peak of the scale-up and dust after the shrink; each is destroyed
		// after 2 seconds.
		GameObject glowObj = GameObject.Instantiate(Resources.Load("Prefabs/ring", typeof(GameObject)), card.transform.position, Quaternion.identity) as GameObject;
		GameObject.Destroy(glowObj, 2f);

		scaler.duration = scaleDuration / 2;
		scaler.PlayReverse();
		yield return new WaitForSeconds(scaleDuration / 2);

		glowObj = GameObject.Instantiate(Resources.Load("Prefabs/dust", typeof(GameObject)), card.transform.position, Quaternion.identity) as GameObject;
		GameObject.Destroy(glowObj, 2f);

		yield return null;
	}

	public static IEnumerator ZoomIn(GameObject card, float scale, float scaleDuration){
		yield return null;
		
		// Scaling starts from one, not the card's current scale, and the tween component is
		// destroyed afterwards so later effects add a fresh one.
		Vector3 startScale = Vector3.one;
		Vector3 endScale = startScale * scale;
		
		TweenScale scaler = card.GetComponent<TweenScale>();
		if(scaler == null){
			scaler = card.AddComponent<TweenScale>();
		}
		scaler.from = startScale;
		scaler.to = endScale;
		scaler.duration = scaleDuration;
		scaler.method = UITweener.Method.EaseOut;
		scaler.Play();
		yield return new WaitForSeconds(scaleDuration);

		GameObject.Destroy(scaler);
		yield return null;
	}

	public static IEnumerator ShowAndHide(GameObject card, float scale, float scaleDuration){
		yield return null;
		Vector3 startScale = Vector3.one;
		Vector3 endScale = startScale * scale;

		UI2DSprite sprite = card.GetComponent<UI2DSprite>();
		// Requires a UI2DSprite; alpha is reset to 1 so a sprite faded by an earlier run shows
		// again.
		sprite.alpha = 1;
		
		TweenScale scaler = card.GetComponent<TweenScale>();
		if(scaler == null){
			scaler = card.AddComponent<TweenScale>();
		}
		scaler.from = startScale;
		scaler.to = endScale;
		scaler.duration = scaleDuration;
		scaler.method = UITweener.Method.EaseOut;
		scaler.Play();
		yield return new WaitForSeconds(scaleDuration);
		
		GameObject.Destroy(scaler);

		// A new tween replaces the destroyed one, shrinking back over half the time while alpha
		// fades over the full scaleDuration; both components are then removed.
		scaler = card.AddComponent<TweenScale>();
		scaler.from = endScale;
		scaler.to = startScale;
		scaler.duration = scaleDuration / 2;
		scaler.method = UITweener.Method.EaseIn;
		scaler.Play();

		TweenAlpha alphaScaler = card.AddComponent<TweenAlpha>();
		alphaScaler.from = 1;
		alphaScaler.to = 0;
		alphaScaler.duration = scaleDuration;

		yield return new WaitForSeconds(scaleDuration);

		GameObject.Destroy(scaler);
		GameObject.Destroy(alphaScaler);

		yield return null;
	}

	public static IEnumerator Wiggle(GameObject gameobject, float duration){
		float startTime = Time.time;
		Transform objTransform = gameobject.transform;
		// Rotation is set in world space around 180 degrees on z, jittering by up to one degree
		// each frame, and ends exactly at 180.
		Vector3 startEulerAngles = new Vector3 (0, 0, 180);
		float shiverPower = 1f;
		
		while (Time.time - startTime <= duration) {
			Vector3 euRot = new Vector3(startEulerAngles.x, startEulerAngles.y, startEulerAngles.z + UnityEngine.Random.Range(-shiverPower, shiverPower));
			objTransform.rotation = Quaternion.Euler(euRot);
			
			yield return null;
		}
		
		objTransform.rotation = Quaternion.Euler (startEulerAngles);
	}

	public static IEnumerator WiggleNotUpsideDown(GameObject gameobject, float duration){
		float startTime = Time.time;
		Transform objTransform = gameobject.transform;
		// Same jitter around 0 degrees with twice the range, ending upright.
		Vector3 startEulerAngles = new Vector3 (0, 0, 0);
		float shiverPower = 2f;
		
		while (Time.time - startTime <= duration) {
			Vector3 euRot = new Vector3(startEulerAngles.x, startEulerAngles.y, startEulerAngles.z + UnityEngine.Random.Range(-shiverPower, shiverPower));
			objTransform.rotation = Quaternion.Euler(euRot);
			
			yield return null;
		}
		
		objTransform.rotation = Quaternion.Euler (startEulerAngles);
	}

	public static IEnumerator RevealSequentially(IEnumerable<GameObject> gameObjects, UIGrid parent, float singleDuration, Action whenDone = null) {
		// All items are hidden before any reveal so each appears in turn; the grid is repositioned
		// after each activation.
		foreach (GameObject go in gameObjects) {
			go.SetActive (false);
		}
		foreach (GameObject go in gameObjects) {
			
			float startTime = Time.time;
			go.SetActive (true);
			parent.Reposition ();
			
			// Each item grows in height from 0 to 1.25 over singleDuration while width stays 1.25,
			// then is set to the full 1.25 in case the last frame fell short.
			Vector3 originalScale = Vector3.one * 1.25f;
			while (Time.time - startTime < singleDuration) {
				float yScale = (Time.time - startTime) / singleDuration;
				Vector3 scale = originalScale;
				scale.y *= yScale;
				
				go.transform.localScale = scale;
				
				yield return null;
			}

			go.transform.localScale = originalScale;
		}

		if (whenDone != null) {
			whenDone ();
		}

		// The callback runs before the tutorial is told to continue.
		if (GameManager.PLAY_MODE == GameMode.TUTORIAL) {
			EventManager.Instance.TriggerOnContinue();
		}
	}

	public static void MoveObjectIndicatorEffect(GameObject indicator, GameObject from, GameObject to, float totalDuration){
		instance.StartCoroutine(MoveObjectIndicator(indicator, from, to, totalDuration));
	}
	/// <summary>
	/// The indicator comes from the caller and is left at the target, not destroyed.
	/// </summary>
	public static IEnumerator MoveObjectIndicator(GameObject indicator, GameObject from, GameObject to, float totalDuration){
		yield return null;

		indicator.transform.position = from.transform.position;

		bool _running = true;
		float startTime = Time.time;
		
		while(_running){
			
			float t = (Time.time - startTime) / totalDuration;
			Vector3 nextPos = Vector3.Lerp(from.transform.position, to.transform.position, t);
			
			indicator.transform.position = nextPos;
			
			if(Time.time > startTime + totalDuration)
				_running = false;
			
			yield return null;
		}
		yield return null;
	}
}
