// Stand-in for NGUI's drag-and-drop item (UIDragDropItem): the start and release flow the game's
// drag items override. A drag starts with the OnDragStart message and ends with OnDragEnd, which
// releases the item onto UICamera.hoveredObject.
using System.Collections.Generic;
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	public static List<UIDragDropItem> draggedItems = new List<UIDragDropItem>();
	protected bool mDragging;

	protected virtual void Start() { }

	protected virtual void OnDragStart()
	{
		if (enabled) StartDragging();
	}

	public virtual void StartDragging()
	{
		if (mDragging) return;
		mDragging = true;
		UICamera.currentTouch.pressed = gameObject;
		UICamera.currentTouch.dragged = gameObject;
		OnDragDropStart();
	}

	protected virtual void OnDragDropStart()
	{
		if (!draggedItems.Contains(this)) draggedItems.Add(this);
	}

	protected void OnDragEnd()
	{
		StopDragging(UICamera.hoveredObject);
	}

	public void StopDragging(GameObject go)
	{
		if (!mDragging && !draggedItems.Contains(this)) return;
		mDragging = false;
		OnDragDropRelease(go);
	}

	protected virtual void OnDragDropRelease(GameObject surface)
	{
		OnDragDropEnd();
	}

	protected virtual void OnDragDropEnd()
	{
		draggedItems.Remove(this);
		mDragging = false;
	}
}
