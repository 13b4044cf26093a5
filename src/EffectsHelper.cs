/*
 * Provides a coroutine that scales a transform toward a target over about half a second, then
 * waits one more second. Callers can yield on it to wait for the whole effect to finish.
 */
using UnityEngine;
using System.Collections;

public class EffectsHelper : MonoBehaviour {
    private const float ANIMATION_THRESHOLD = 0.5f;
    private const float ANIMATION_FOLLOWTHROUGH = 1f;

    public static IEnumerator Zoom(Transform fromTransform, Vector3 toValue)
    {
        float startTime = Time.time;
        Vector3 originalFrom = fromTransform.localScale;
        while((Time.time - startTime) <= ANIMATION_THRESHOLD)
        {
            Vector3 tempFrom = fromTransform.localScale;
            // The blend runs from the current scale with the elapsed seconds as the fraction. At
            // 0.25s it moves a quarter of the remaining gap. The loop stops at 0.5s, so the target
            // may not be reached exactly.
            fromTransform.localScale = Vector3.Lerp(tempFrom, toValue, Time.time - startTime);
            Helper.Log("changing " + originalFrom.ToString() +  " to " + tempFrom.ToString());
            yield return 1;
        }
        yield return new WaitForSeconds(ANIMATION_FOLLOWTHROUGH);
    }
}
