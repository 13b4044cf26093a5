/*
 * Base store list that creates one display per catalog item inside a grid and sends clicks and
 * double-clicks to virtual hooks, which subclasses override.
 */
using PlayFab.ClientModels;
using PlayFab;
using PlayFab.SLModels;
using UnityEngine;
using System.Collections.Generic;

public class ItemSelector : MonoBehaviour {
	public GameObject itemDisplayPrefab;
	public UITable itemGrid;

	public void ShowItems(List<PurchasableCatalogItem> storeItems) {
		GameObject newItem;
		
		foreach(PurchasableCatalogItem catalogItem in storeItems) {
			newItem = NGUITools.AddChild(itemGrid.gameObject, itemDisplayPrefab);
			ItemDisplay itemDisplay = newItem.GetComponent<ItemDisplay>();
			// The display gets its catalog item here, before any of its Unity lifecycle methods
			// run on later frames.
			itemDisplay.storeItem = catalogItem;
			// The object is named by the item ID so the item can be identified from the clicked
			// object.
			newItem.name = itemDisplay.storeItem.ItemId();

			// register the listener to get the touch/click events
			UIEventListener.Get(newItem).onClick += OnItemSelection;
			UIEventListener.Get(newItem).onDoubleClick += OnDoubleClick;
		}
		
		// Lays out the grid once, after every child has been added.
		itemGrid.Reposition();
	}
	
	protected virtual void OnItemSelection(GameObject buttonObject) {
	}
    protected virtual void OnDoubleClick(GameObject buttonObject) { }
}
