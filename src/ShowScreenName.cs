/*
 * Greets the player by screen name in this object's UILabel on Start, and leaves the label
 * unchanged when no name is set.
 */
using UnityEngine;

public class ShowScreenName : MonoBehaviour {

    void Start() {
        UILabel label = this.gameObject.GetComponent<UILabel>();

        if( GameManager.SCREENNAME != null ) {
            label.text = "Hello " + GameManager.SCREENNAME + "!";
        }
    }
}
