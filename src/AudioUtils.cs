/*
 * Coroutines that move AudioSource volume linearly between silence and a fixed level of 0.3 over a
 * given number of seconds, plus a helper that starts playback at that level. Fade works on one
 * source in either direction. CrossFade raises one source while it lowers another, then stops the
 * lowered one.
 */
using UnityEngine;
using System.Collections;

public class AudioUtils : MonoBehaviour
{
    private const float MAX_VOLUME = .3f;

    public static IEnumerator Fade(AudioSource audio, FadeType fadeType, float timer)
    {
        float start = fadeType == FadeType.In ? 0f : MAX_VOLUME;
        float end = fadeType == FadeType.In ? MAX_VOLUME : 0f;
        float i = 0f;
        // Fraction of the fade covered per second; e.g. timer 2 gives 0.5, so i passes 1 after
        // about two seconds of frame time.
        float step = 1f / timer;

        if (audio != null)
        {
            if (fadeType == FadeType.In)
            {
                audio.volume = 0f;
                audio.Play();
            }

            // The last pass takes i past 1, and Mathf.Lerp clamps it, so the final volume lands
            // exactly on the end value.
            while (i <= 1f)
            {
                i += step * Time.deltaTime;
                audio.volume = Mathf.Lerp(start, end, i);
                yield return new WaitForSeconds(step * Time.deltaTime);
            }

            // Only a fade-out stops the source; after a fade-in it keeps playing at the top level.
            if (fadeType == FadeType.Out)
                audio.Stop();
        }
    }

    public static IEnumerator CrossFade(AudioSource fadeIn, AudioSource fadeOut, float timer)
    {
        float start = 0f;
        float end = MAX_VOLUME;
        float i = 0f;
        float step = 1f / timer;

        if (fadeIn != null && fadeOut != null)
        {
            fadeIn.volume = 0f;
            fadeIn.Play();

            while (i <= 1f)
            {
                i += step * Time.deltaTime;
                fadeIn.volume = Mathf.Lerp(start, end, i);
                fadeOut.volume = Mathf.Lerp(end, start, i);
                yield return new WaitForSeconds(step * Time.deltaTime);
            }

            fadeOut.Stop();
        }
    }

    public static void Play(AudioSource audio)
    {
        audio.volume = MAX_VOLUME;
        audio.Play();
    }
}
