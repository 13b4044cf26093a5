/*
 * Destroys the configured object when clicked, or on any frame where Escape is held. In tutorial
 * mode it first tells parent objects which view was closed.
 */
using UnityEngine;

public class DestroyObjectOnClick : MonoBehaviour
{
    public GameObject objToDestroy;

    void OnClick()
    {
        if (GameManager.PLAY_MODE == GameMode.TUTORIAL)
        {
            // The parent's name identifies the closed view; DontRequireReceiver avoids an error
            // when no parent handles the message.
            SendMessageUpwards("ValidateDetailViewClose", transform.parent.name, SendMessageOptions.DontRequireReceiver);
        }

        DestroyImmediate(objToDestroy);
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.Escape))
        {
            OnClick();
        }
    }
}
