/*
 * Fades in the attached AudioSource over two seconds when the scene starts. On request it also
 * shows a loading animation under the "Main" object, fades the given source out over 1.5 seconds
 * and then loads the named level.
 */
using System.Collections;
using UnityEngine;

public class AudioTransition : MonoBehaviour
{
    public GameObject loader;
    private GameObject mainRoot; 

    void Start()
    {
        mainRoot = GameObject.Find("Main");
        StartCoroutine(AudioUtils.Fade(this.GetComponent<AudioSource>(), FadeType.In, 2f));
    }

    public IEnumerator FadeAndLoadNextLevel(AudioSource audio, string levelName)
	{
		// display loading animation
        NGUITools.AddChild(mainRoot, loader);
        // The level loads only after the fade has finished, so the music is not cut off partway.
        yield return StartCoroutine(AudioUtils.Fade(audio, FadeType.Out, 1.5f));
		Application.LoadLevel(levelName);
	}
}
