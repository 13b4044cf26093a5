using System;
using UnityEngine;
using UnityEngine.UI;

/*
 * The Challenge class houses the name of the challenging player,
 * the remaining time, and a boolean that controls whether the timer runs.
 */
[Serializable]
public class Challenge {
    public string playerName;
    public float timer;
    public bool startTimer;
    /// <summary>
    /// Must be assigned before UpdateTimer runs, or the text update fails.
    /// </summary>
    public UILabel challengeTimer;
    public bool created = false;
    public GameObject playerRef;

    public Challenge(string name, float time, bool start) {
        playerName = name;
        timer = time;
        startTimer = start;
    }
    /*
     * This function updates the challenge timer according to the passed in 
     * delta time. When the timer reaches zero it stops and the passed in 
     * callback is invoked with this challenge.
     */
    public void UpdateTimer(float deltaTime, Action<Challenge> onExpired) {
        // Floor shows whole seconds, e.g. 3.7 remaining displays 3; values just below zero display
        // -1.
        timer -= deltaTime;
        challengeTimer.text = Mathf.Floor(timer).ToString();
        // Fires on the first update at or below zero; the caller must check startTimer to stop
        // further calls.
        if (timer <= 0) {
            startTimer = false;
            if (onExpired != null)
                onExpired(this);
        }
    }

}
