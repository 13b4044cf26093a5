/*
 * On Start, sets this object's renderer material to the configured render queue, if a renderer
 * exists.
 */
using UnityEngine;

public class ModifyRenderQueue : MonoBehaviour {
    public int renderQueue = 3000;

    // Use this for initialization
    void Start() {
        if (GetComponent<Renderer>() != null) {
            GetComponent<Renderer>().material.renderQueue = renderQueue;
        }
    }
}
