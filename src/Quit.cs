/*
 * Flushes PlayerPrefs to disk when the application quits.
 */
using UnityEngine;

public class Quit : MonoBehaviour
{
    void OnApplicationQuit()
    {
        PlayerPrefs.Save();
    }
}
