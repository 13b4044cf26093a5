/*
 * Darkens the assigned channel background while a dragged item is over this card and restores it
 * to white on leaving.
 */
using UnityEngine;

public class ChannelZone : MonoBehaviour {

	public UIWidget widget;

	private Color over = new Color(0f, 0f, 0f, 1f);

	public void OnDragOver()
	{
        widget.color = over;
	}

	void OnDragOut()
	{
        widget.color = Color.white;
	}
}
