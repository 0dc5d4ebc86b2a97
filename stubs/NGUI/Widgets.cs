// Stand-in of NGUI's widgets (UIRect, UIWidget, UISprite, UI2DSprite, UI2DSpriteAnimation, UILabel,
// UIPanel, UIRoot): a small working replacement written from the game's callers. Nothing is drawn:
// widgets hold what the game sets, anchors place and size a widget against its target, and sprite
// animations step through their frames with time.
using UnityEngine;

public abstract class UIRect : MonoBehaviour {
	/// <summary>
	/// One edge's anchor: the edge sits at `relative` (0 = left/bottom, 1 = right/top) of the
	/// target's rect, plus `absolute` units.
	/// </summary>
	[System.Serializable]
	public class AnchorPoint {
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint(float relative) {
			this.relative = relative;
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public Transform cachedTransform {
		get { return transform; }
	}

	public abstract float alpha { get; set; }

	/// <summary>
	/// Anchors every edge to the same edge of go's rect, offset by the given units.
	/// </summary>
	public void SetAnchor(GameObject go, int left, int bottom, int right, int top) {
		Transform t = go != null ? go.transform : null;
		leftAnchor.target = t;
		rightAnchor.target = t;
		bottomAnchor.target = t;
		topAnchor.target = t;
		leftAnchor.relative = 0f;
		rightAnchor.relative = 1f;
		bottomAnchor.relative = 0f;
		topAnchor.relative = 1f;
		leftAnchor.absolute = left;
		bottomAnchor.absolute = bottom;
		rightAnchor.absolute = right;
		topAnchor.absolute = top;
	}
}

public class UIWidget : UIRect {
	// the value is the pivot's cell in a 3 by 3 grid, row by row from the top left (see PivotOffset)
	public enum Pivot {
		TopLeft = 0,
		TopRight = 2,
		Left = 3,
		Center = 4,
		Right = 5,
		BottomLeft = 6,
		BottomRight = 8,
	}

	Color mColor = Color.white;
	Pivot mPivot = Pivot.Center;
	int mWidth = 100;
	int mHeight = 100;

	public Color color {
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha {
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int width {
		get { return mWidth; }
		set { mWidth = value; }
	}

	public int height {
		get { return mHeight; }
		set { mHeight = value; }
	}

	public Vector2 localSize {
		get { return new Vector2(mWidth, mHeight); }
	}

	/// <summary>
	/// Sets the pivot without moving anything: the rect shifts around the unchanged position.
	/// </summary>
	public Pivot rawPivot {
		get { return mPivot; }
		set { mPivot = value; }
	}

	/// <summary>
	/// Sets the pivot and moves the transform so that the rect stays where it was.
	/// </summary>
	public Pivot pivot {
		get { return mPivot; }
		set {
			if (mPivot == value) return;
			Vector2 before = PivotOffset(mPivot);
			Vector2 after = PivotOffset(value);
			mPivot = value;
			Transform t = transform;
			Vector3 pos = t.localPosition;
			Vector3 scale = t.localScale;
			pos.x += (after.x - before.x) * mWidth * scale.x;
			pos.y += (after.y - before.y) * mHeight * scale.y;
			t.localPosition = pos;
		}
	}

	/// <summary>
	/// Where the pivot lies in the rect: (0,0) bottom-left to (1,1) top-right.
	/// </summary>
	internal static Vector2 PivotOffset(Pivot p) {
		int i = (int)p;
		return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
	}

	/// <summary>
	/// The rect's corners in the widget's own space: x = left, y = bottom, z = right, w = top.
	/// </summary>
	internal Vector4 localCorners {
		get {
			Vector2 po = PivotOffset(mPivot);
			float left = -po.x * mWidth;
			float bottom = -po.y * mHeight;
			return new Vector4(left, bottom, left + mWidth, bottom + mHeight);
		}
	}

	protected virtual void Update() {
		UpdateAnchors();
	}

	/// <summary>
	/// Places and sizes the widget in its parent's space from the anchored edges.
	/// </summary>
	void UpdateAnchors() {
		Transform t = transform;
		Vector3 pos = t.localPosition;
		Vector3 scale = t.localScale;
		Vector2 po = PivotOffset(mPivot);
		bool moved = false;
		if (leftAnchor.target != null && rightAnchor.target != null) {
			float left = AnchorEdge(leftAnchor, true);
			float right = AnchorEdge(rightAnchor, true);
			mWidth = Mathf.RoundToInt((right - left) / scale.x);
			pos.x = left + po.x * (right - left);
			moved = true;
		}
		if (bottomAnchor.target != null && topAnchor.target != null) {
			float bottom = AnchorEdge(bottomAnchor, false);
			float top = AnchorEdge(topAnchor, false);
			mHeight = Mathf.RoundToInt((top - bottom) / scale.y);
			pos.y = bottom + po.y * (top - bottom);
			moved = true;
		}
		if (moved) t.localPosition = pos;
	}

	/// <summary>
	/// The anchored edge's coordinate in this widget's parent space.
	/// </summary>
	float AnchorEdge(AnchorPoint anchor, bool horizontal) {
		Transform target = anchor.target;
		UIWidget w = target.GetComponent<UIWidget>();
		Vector4 c = w != null ? w.localCorners : new Vector4(0f, 0f, 0f, 0f);
		Vector3 min = ToParentSpace(target, new Vector3(c.x, c.y, 0f));
		Vector3 max = ToParentSpace(target, new Vector3(c.z, c.w, 0f));
		float lo = horizontal ? min.x : min.y;
		float hi = horizontal ? max.x : max.y;
		return lo + (hi - lo) * anchor.relative + anchor.absolute;
	}

	Vector3 ToParentSpace(Transform from, Vector3 local) {
		Vector3 world = from.position + from.TransformVector(local);
		Transform parent = transform.parent;
		return parent != null ? parent.InverseTransformPoint(world) : world;
	}
}

public abstract class UIBasicSprite : UIWidget {
	public enum Flip {
		Nothing,
		Horizontally,
	}

	float mFillAmount = 1f;

	public Flip flip = Flip.Nothing;

	public float fillAmount {
		get { return mFillAmount; }
		set { mFillAmount = value < 0f ? 0f : (value > 1f ? 1f : value); }
	}
}

/// <summary>
/// A sprite's entry in its atlas.
/// </summary>
public class UISpriteData {
	public int width;
}

public class UISprite : UIBasicSprite {
	public string spriteName;

	/// <summary>
	/// No atlas art ships here: the named sprite stands as a blank of the widget's own size.
	/// </summary>
	public UISpriteData GetAtlasSprite() {
		if (string.IsNullOrEmpty(spriteName)) return null;
		UISpriteData data = new UISpriteData();
		data.width = width;
		return data;
	}
}

public class UI2DSprite : UIBasicSprite {
	public Sprite sprite2D;
}

/// <summary>
/// Steps the UI2DSprite on its object through `frames` at framesPerSecond (unscaled time) while
/// enabled, starting over after the last frame.
/// </summary>
public class UI2DSpriteAnimation : MonoBehaviour {
	public int framesPerSecond = 30;
	public Sprite[] frames;

	int mIndex;
	float mUpdate;

	public void Play() {
		enabled = true;
		ShowFrame();
	}

	public void ResetToBeginning() {
		mIndex = 0;
		mUpdate = 0f;
		ShowFrame();
	}

	void Update() {
		if (frames == null || frames.Length < 2 || framesPerSecond <= 0) return;
		mUpdate += Time.unscaledDeltaTime;
		float frameTime = 1f / framesPerSecond;
		while (mUpdate >= frameTime) {
			mUpdate -= frameTime;
			mIndex = mIndex + 1 < frames.Length ? mIndex + 1 : 0;
		}
		ShowFrame();
	}

	void ShowFrame() {
		if (frames == null || frames.Length == 0) return;
		UI2DSprite sprite = GetComponent<UI2DSprite>();
		if (sprite != null) sprite.sprite2D = frames[mIndex];
	}
}

public class UILabel : UIWidget {
	string mText = "";

	public int fontSize = 16;
	public bool applyGradient;
	public Color gradientTop = Color.white;
	public Color gradientBottom = Color.gray;

	public string text {
		get { return mText; }
		set { mText = value ?? ""; }
	}
}

public class UIPanel : UIRect {
	float mAlpha = 1f;

	public bool widgetsAreStatic;
	public int sortingOrder;
	public string sortingLayerName;
	/// <summary>
	/// The clip rect in the panel's space: x, y = center, z = width, w = height.
	/// </summary>
	public Vector4 baseClipRegion;
	/// <summary>
	/// Moves the clip rect; a scroll view moves the panel one way and its clip offset the other.
	/// </summary>
	public Vector2 clipOffset;

	public override float alpha {
		get { return mAlpha; }
		set { mAlpha = value < 0f ? 0f : (value > 1f ? 1f : value); }
	}

	public Vector4 finalClipRegion {
		get { return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w); }
	}
}

/// <summary>
/// The UI's root: the screen as the UI sees it, manualWidth by manualHeight units.
/// </summary>
public class UIRoot : MonoBehaviour {
	public int manualWidth = 1080;
	public int manualHeight = 1920;

	public int activeHeight {
		get { return manualHeight; }
	}
}
