/*
 * Makes the assigned sprite blink for as long as this component is enabled. Enabling starts a
 * coroutine that turns the sprite on and off every 0.35 seconds, and disabling clears the flag
 * that keeps the loop running.
 */
using UnityEngine;
using System.Collections;

public class BlinkEffect : MonoBehaviour {

    private const float SPEED = 0.35f;

    public UISprite blinkObject;
    bool isBlinking = true;

    void OnEnable()
    {
        // OnDisable clears the flag, so it must be set again here or the new loop would exit right
        // away.
        this.isBlinking = true;
        StartCoroutine(BlinkObject());
    }

    void OnDisable()
    {
        this.isBlinking = false;
    }

    IEnumerator BlinkObject()
    {
        // The flag is read only here, so after OnDisable the loop ends at its next pass, not
        // mid-wait.
        while(isBlinking)
        {
            blinkObject.enabled = true;
            yield return new WaitForSeconds (SPEED);
            blinkObject.enabled = false;
            yield return new WaitForSeconds (SPEED);
        }
    }
}
