/*
 * Keeps a single highlighted item: each click turns off the last highlight and turns on the
 * clicked one.
 */
using UnityEngine;
using PlayFab.SLModels;
public class DeckItemSelector : ItemSelector {
	/// <summary>
	/// Null until the first click, so there is no highlight to clear then.
	/// </summary>
	private ItemDisplay prevSelectedItem;
	protected override void OnItemSelection(GameObject buttonObject) {
		Helper.Log("selected: " + buttonObject.name);
		if (prevSelectedItem != null) {
			prevSelectedItem.highlightSprite.gameObject.SetActive(false);
		}
		ItemDisplay curSelObject = buttonObject.GetComponent<ItemDisplay>();
		curSelObject.highlightSprite.gameObject.SetActive(true);
		prevSelectedItem = curSelObject;
	}
}
