using UnityEngine;

public class PvpSelection : MonoBehaviour
{
    public bool LoadNextLevel;

    public void OnBackToMenu()
    {
    }
}
