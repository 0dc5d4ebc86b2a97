// Stand-in of NGUI's layout (UIGrid, UITable, UIScrollView, SpringPanel): a small working
// replacement written from the game's callers. Grids and tables place their children, a scroll view
// moves its panel (and the panel's clip offset the other way) to show its content, and a spring
// panel eases a panel to a position over frames.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places its active children in cells of cellWidth by cellHeight, in child order, along a row with
/// maxPerLine cells a row (0 = one row).
/// </summary>
public class UIGrid : UIWidgetContainer {
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	/// <summary>
	/// The children that Reposition places, in their placing order.
	/// </summary>
	public List<Transform> GetChildList() {
		Transform t = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < t.childCount; i++) {
			Transform child = t.GetChild(i);
			if (child.gameObject.activeSelf) list.Add(child);
		}
		return list;
	}

	public virtual void Reposition() {
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; i++) {
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			int cell = maxPerLine > 0 ? i % maxPerLine : i;
			Transform t = list[i];
			Vector3 pos = t.localPosition;
			pos.x = cell * cellWidth;
			pos.y = -line * cellHeight;
			t.localPosition = pos;
		}
	}
}

/// <summary>
/// Places its active children in rows of `columns` (0 = one row), each cell as wide and tall as the
/// largest widgets of its column and row, with padding around each cell.
/// </summary>
public class UITable : UIWidgetContainer {
	public int columns;
	public Vector2 padding;

	public virtual void Reposition() {
		Transform t = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < t.childCount; i++) {
			Transform child = t.GetChild(i);
			if (child.gameObject.activeSelf) list.Add(child);
		}
		int n = list.Count;
		if (n == 0) return;
		int cols = columns > 0 ? columns : n;
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[(n + cols - 1) / cols];
		Vector2[] mins = new Vector2[n];
		Vector2[] maxs = new Vector2[n];
		for (int i = 0; i < n; i++) {
			Transform child = list[i];
			Vector2 min, max;
			if (!UIBounds.Calculate(child, child, out min, out max)) {
				min = new Vector2(0f, 0f);
				max = new Vector2(0f, 0f);
			}
			Vector3 s = child.localScale;
			mins[i] = new Vector2(min.x * s.x, min.y * s.y);
			maxs[i] = new Vector2(max.x * s.x, max.y * s.y);
			colWidth[i % cols] = System.Math.Max(colWidth[i % cols], maxs[i].x - mins[i].x);
			rowHeight[i / cols] = System.Math.Max(rowHeight[i / cols], maxs[i].y - mins[i].y);
		}
		float y = 0f;
		for (int row = 0; row < rowHeight.Length; row++) {
			float x = 0f;
			for (int col = 0; col < cols && row * cols + col < n; col++) {
				int i = row * cols + col;
				Vector3 pos = list[i].localPosition;
				pos.x = x + padding.x - mins[i].x;
				pos.y = y - padding.y - maxs[i].y;
				list[i].localPosition = pos;
				x += colWidth[col] + padding.x * 2f;
			}
			y -= rowHeight[row] + padding.y * 2f;
		}
	}
}

/// <summary>
/// Scrolls its content (the widgets under it) sideways inside its panel's clip rect by moving the
/// panel and moving the clip offset back, so the clip rect stays where it is on screen.
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour {
	public delegate void OnDragNotification();

	/// <summary>
	/// Runs when the content comes to rest after a spring move.
	/// </summary>
	public OnDragNotification onStoppedMoving;

	public UIPanel panel {
		get { return GetComponent<UIPanel>(); }
	}

	/// <summary>
	/// Brings the content's left edge to the clip rect's left edge. Only while the scroll view is
	/// enabled and active.
	/// </summary>
	public void ResetPosition() {
		if (!enabled || !gameObject.activeInHierarchy) return;
		Vector2 min, max, clipMin, clipMax;
		if (!GetRects(out min, out max, out clipMin, out clipMax)) return;
		StopSpring();
		float dx = clipMin.x - min.x;
		if (dx != 0f) MoveRelative(new Vector3(dx, 0f, 0f));
	}

	/// <summary>
	/// Pulls the content back inside the clip rect (left edge first where it is narrower), at once or
	/// with a spring. True when it had to move.
	/// </summary>
	public bool RestrictWithinBounds(bool instant) {
		Vector2 min, max, clipMin, clipMax;
		if (!GetRects(out min, out max, out clipMin, out clipMax)) return false;
		float dx = 0f;
		if (max.x - min.x <= clipMax.x - clipMin.x || min.x > clipMin.x) dx = clipMin.x - min.x;
		else if (max.x < clipMax.x) dx = clipMax.x - max.x;
		if (dx == 0f) return false;
		Vector3 delta = new Vector3(dx, 0f, 0f);
		if (instant) {
			StopSpring();
			MoveRelative(delta);
		}
		else {
			SpringPanel.Begin(gameObject, transform.localPosition + delta, 13f);
		}
		return true;
	}

	/// <summary>
	/// Moves the content by `relative` in the panel's parent space.
	/// </summary>
	public void MoveRelative(Vector3 relative) {
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null) p.clipOffset = new Vector2(p.clipOffset.x - relative.x, p.clipOffset.y - relative.y);
	}

	void StopSpring() {
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}

	bool GetRects(out Vector2 min, out Vector2 max, out Vector2 clipMin, out Vector2 clipMax) {
		UIPanel p = panel;
		Vector4 clip = p != null ? p.finalClipRegion : new Vector4(0f, 0f, 0f, 0f);
		clipMin = new Vector2(clip.x - clip.z * 0.5f, clip.y - clip.w * 0.5f);
		clipMax = new Vector2(clip.x + clip.z * 0.5f, clip.y + clip.w * 0.5f);
		return UIBounds.Calculate(transform, transform, out min, out max);
	}
}

/// <summary>
/// Eases a panel's local position to `target` (unscaled time), moving its clip offset back as a
/// scroll view does; a scroll view on it hears onStoppedMoving when it arrives.
/// </summary>
public class SpringPanel : MonoBehaviour {
	public Vector3 target;
	public float strength = 10f;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength) {
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}

	void Update() {
		Transform t = transform;
		Vector3 before = t.localPosition;
		float k = 1f - (float)System.Math.Exp(-strength * Time.unscaledDeltaTime);
		Vector3 after = before + (target - before) * k;
		Vector3 left = target - after;
		bool arrived = left.x * left.x + left.y * left.y + left.z * left.z < 0.01f;
		if (arrived) after = target;
		t.localPosition = after;
		UIPanel p = GetComponent<UIPanel>();
		if (p != null) p.clipOffset = new Vector2(p.clipOffset.x - (after.x - before.x), p.clipOffset.y - (after.y - before.y));
		if (!arrived) return;
		enabled = false;
		UIScrollView sv = GetComponent<UIScrollView>();
		if (sv != null && sv.onStoppedMoving != null) sv.onStoppedMoving();
	}
}

/// <summary>
/// The rect that holds every active widget under a transform, in another transform's space.
/// </summary>
static class UIBounds {
	public static bool Calculate(Transform relativeTo, Transform content, out Vector2 min, out Vector2 max) {
		min = new Vector2(float.MaxValue, float.MaxValue);
		max = new Vector2(float.MinValue, float.MinValue);
		bool found = false;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>()) {
			Vector4 c = w.localCorners;
			Transform t = w.transform;
			for (int k = 0; k < 4; k++) {
				Vector3 local = new Vector3(k % 2 == 0 ? c.x : c.z, k < 2 ? c.y : c.w, 0f);
				Vector3 p = relativeTo.InverseTransformPoint(t.position + t.TransformVector(local));
				min = new Vector2(System.Math.Min(min.x, p.x), System.Math.Min(min.y, p.y));
				max = new Vector2(System.Math.Max(max.x, p.x), System.Math.Max(max.y, p.y));
			}
			found = true;
		}
		return found;
	}
}
