// Stand-in of NGUI's NGUITools: the helpers the game calls, written from its callers.
using UnityEngine;

public static class NGUITools {
	/// <summary>
	/// A copy of prefab as the last child of parent, at the parent's origin with no rotation and
	/// unit scale.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab) {
		GameObject go = parent != null ? Object.Instantiate(prefab, parent.transform) : Object.Instantiate(prefab);
		Transform t = go.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		return go;
	}

	/// <summary>
	/// Destroys every child. As with Destroy, they go at the end of the frame and stay children
	/// until then.
	/// </summary>
	public static void DestroyChildren(this Transform t) {
		for (int i = 0; i < t.childCount; i++) Object.Destroy(t.GetChild(i).gameObject);
	}

	/// <summary>
	/// The first T on go or on one of its parents, active or not.
	/// </summary>
	public static T FindInParents<T>(GameObject go) where T : Component {
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent) {
			T comp = t.GetComponent<T>();
			if ((Component)comp != null) return comp;
		}
		return null;
	}
}
