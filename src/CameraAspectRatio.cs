/*
 * Fits the camera's viewport to the configured aspect ratio and centres it, with bars on the sides
 * or on the top and bottom of the screen.
 */
using UnityEngine;

public class CameraAspectRatio : MonoBehaviour
{
    private Camera mainCamera;
    public Vector2 aspectRatio = new Vector2(16, 9);

    void Start()
    {
        GetComponent<Camera>().ResetAspect();

        float screenAspect = GetComponent<Camera>().aspect;
        float targetAspect = aspectRatio.x / aspectRatio.y;
        GetComponent<Camera>().aspect = targetAspect;

        if (targetAspect < screenAspect)
        {
            // The screen is wider than the target, so the viewport is narrowed. E.g. a 16:9 target
            // on a 2:1 screen gives a width of 0.889 and an inset of 0.056 on each side.
            var inset = (1f - targetAspect / screenAspect) / 2.0f;
            GetComponent<Camera>().rect = new Rect(inset, 0, targetAspect / screenAspect, 1);
        }

        else
        {
            // The screen is narrower than the target or equal to it, so the height shrinks
            // instead. Equal ratios give an inset of 0 and the full height.
            var inset = (1f - screenAspect / targetAspect) / 2.0f;
            GetComponent<Camera>().rect = new Rect(0, inset, 1, screenAspect / targetAspect);
        }
    }
}
