// Stand-in for the NGUI user-interface library: widgets that keep their values, grids and tables
// that order and lay out their children, the event listener, the drag-drop item, tweens and
// NGUITools. A small working replacement written from the game's calls, not NGUI itself.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	[SerializeField] private Color mColor = Color.white;
	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { mColor.a = value; } }
}

public class UILabel : UIWidget
{
	[SerializeField] private string mText = "";
	public string text { get { return mText; } set { mText = value ?? ""; } }
}

public class UIBasicSprite : UIWidget
{
	public float fillAmount = 1f;
}

public class UISprite : UIBasicSprite
{
	public string spriteName;
	public UIAtlas atlas;
	/// <summary>
	/// Empty here; in NGUI it flags the widget so its panel rebuilds it.
	/// </summary>
	public void MarkAsChanged() { }
}

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;
}

public class UI2DSprite : UIBasicSprite { }

public class UIScrollView : MonoBehaviour { }

public class UISpriteData
{
	public string name;
	public int x, y, width, height;
	public void SetRect(int x, int y, int width, int height) { this.x = x; this.y = y; this.width = width; this.height = height; }
}

public class UIAtlas : MonoBehaviour
{
	public Material spriteMaterial;
	public List<UISpriteData> spriteList = new List<UISpriteData>();
	public Texture texture { get { return spriteMaterial != null ? spriteMaterial.mainTexture : null; } }
}

public static class NGUIMath
{
	/// <summary>
	/// round is ignored here, so results keep fractions; NGUI rounds to whole pixels when it is
	/// true.
	/// </summary>
	public static Rect ConvertToPixels(Rect rect, int width, int height, bool round)
	{
		return new Rect(rect.x * width, rect.y * height, rect.width * width, rect.height * height);
	}
}

/// <summary>Orders its active children (custom sort or by name) and lays them out in a row.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Sorting { None, Alphabetic, Custom }
	public Sorting sorting = Sorting.Alphabetic;
	public Comparison<Transform> onCustomSort;
	public float cellWidth = 200f;

	public List<Transform> GetChildList()
	{
		List<Transform> list = transform.children.Where(t => t.gameObject.activeSelf).ToList();
		if (onCustomSort != null) list.Sort(onCustomSort);
		else if (sorting != Sorting.None) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		return list;
	}

	/// <summary>
	/// Lays children in a single row only, child i at x = i * cellWidth; NGUI's grid also arranges
	/// by cell height and items per line.
	/// </summary>
	public void Reposition()
	{
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; i++) list[i].localPosition = new Vector3(i * cellWidth, 0, 0);
	}
}

/// <summary>
/// Here UITable is a UIGrid laying children in one row; NGUI's UITable is its own column layout.
/// </summary>
public class UITable : UIGrid
{
	public UITable() { sorting = Sorting.None; }
}

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }
	public State state;
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	/// <summary>
	/// Only the field changes here; NGUI also moves the widget's color to that state's color, at
	/// once when instant is set.
	/// </summary>
	public void SetState(State value, bool instant) { state = value; }
}

public class UIButton : UIButtonColor
{
	public bool isEnabled = true;
}

public class UIInput : MonoBehaviour
{
	public string value = "";
}

public class UIToggle : MonoBehaviour
{
	public static UIToggle current;
	public bool value;
}

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public string value;
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public VoidDelegate onClick;
	public VoidDelegate onDoubleClick;

	public static UIEventListener Get(GameObject go)
	{
		return go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();
	}

	void OnClick() { if (onClick != null) onClick(gameObject); }
	void OnDoubleClick() { if (onDoubleClick != null) onDoubleClick(gameObject); }
}

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public GameObject pressed;
		public GameObject dragged;
	}

	public static MouseOrTouch currentTouch = new MouseOrTouch();
	/// <summary>What the pointer is over when a drag ends: the surface a drop lands on.</summary>
	public static GameObject hoveredObject;
}

public static class NGUITools
{
	public static GameObject AddChild(this GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, parent.transform, false);
		go.name = prefab.name;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	public static void Destroy(UnityEngine.Object obj)
	{
		if (obj is GameObject go) go.transform.parent = null;
		UnityEngine.Object.Destroy(obj);
	}

	public static void DestroyChildren(Transform t)
	{
		foreach (Transform child in t) Destroy(child.gameObject);
	}
}
