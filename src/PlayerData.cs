using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
public class PlayerData : MonoBehaviour {
	public GameObject labelObject;

	public void SetName(string name) {
		labelObject.GetComponent<UILabel>().text = name;
	}
}
