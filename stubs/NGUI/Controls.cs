// Stand-in of NGUI's controls (UIButton, UIButtonColor, UIToggle, UIInput, UIProgressBar, UICamera):
// a small working replacement written from the game's callers. No input arrives here: controls hold
// the state the game sets, and a button shows its enabled or disabled colour and sprite.
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour {
}

/// <summary>
/// Colours the target's widget: defaultColor normally, disabledColor while disabled.
/// </summary>
public class UIButtonColor : UIWidgetContainer {
	public GameObject tweenTarget;
	public Color disabledColor = Color.gray;

	Color mDefaultColor = Color.white;
	bool mInit;

	/// <summary>
	/// Starts as the target widget's own colour.
	/// </summary>
	public Color defaultColor {
		get {
			Init();
			return mDefaultColor;
		}
		set {
			Init();
			mDefaultColor = value;
			UpdateColor();
		}
	}

	protected GameObject target {
		get {
			if (tweenTarget == null) tweenTarget = gameObject;
			return tweenTarget;
		}
	}

	void Init() {
		if (mInit) return;
		mInit = true;
		UIWidget w = target.GetComponent<UIWidget>();
		if (w != null) mDefaultColor = w.color;
	}

	protected virtual void UpdateColor() {
		UIWidget w = target.GetComponent<UIWidget>();
		if (w != null) w.color = mDefaultColor;
	}
}

public class UIButton : UIButtonColor {
	bool mEnabled = true;
	string mNormalSprite;
	string mDisabledSprite;

	public string hoverSprite;
	public string pressedSprite;

	/// <summary>
	/// A disabled button ignores clicks and shows its disabled colour and sprite.
	/// </summary>
	public bool isEnabled {
		get { return mEnabled; }
		set {
			mEnabled = value;
			UpdateColor();
			UpdateSprite();
		}
	}

	public string normalSprite {
		get { return mNormalSprite; }
		set {
			mNormalSprite = value;
			UpdateSprite();
		}
	}

	public string disabledSprite {
		get { return mDisabledSprite; }
		set {
			mDisabledSprite = value;
			UpdateSprite();
		}
	}

	protected override void UpdateColor() {
		if (mEnabled) {
			base.UpdateColor();
			return;
		}
		UIWidget w = target.GetComponent<UIWidget>();
		if (w != null) w.color = disabledColor;
	}

	void UpdateSprite() {
		UISprite sprite = target.GetComponent<UISprite>();
		if (sprite == null) return;
		if (mNormalSprite == null) mNormalSprite = sprite.spriteName;
		string name = !mEnabled && !string.IsNullOrEmpty(mDisabledSprite) ? mDisabledSprite : mNormalSprite;
		if (!string.IsNullOrEmpty(name)) sprite.spriteName = name;
	}
}

/// <summary>
/// A checkbox or tab: on or off.
/// </summary>
public class UIToggle : UIWidgetContainer {
	bool mIsActive;

	public bool value {
		get { return mIsActive; }
		set { mIsActive = value; }
	}

	/// <summary>
	/// No handler is hooked to a toggle here, so there is no one to notify.
	/// </summary>
	public void Set(bool state, bool notify) {
		mIsActive = state;
	}
}

/// <summary>
/// A text field: its value is shown on its label.
/// </summary>
public class UIInput : MonoBehaviour {
	public UILabel label;
	public bool selectAllTextOnFocus = true;

	public void Set(string value) {
		if (label != null) label.text = value ?? "";
	}

	/// <summary>
	/// No keyboard focus exists here, so there is nothing to release.
	/// </summary>
	public void RemoveFocus() {
	}
}

/// <summary>
/// A bar whose value is kept within 0..1.
/// </summary>
public class UIProgressBar : UIWidgetContainer {
	public UIWidget backgroundWidget;

	float mValue = 1f;

	public float value {
		get { return mValue; }
		set { mValue = value < 0f ? 0f : (value > 1f ? 1f : value); }
	}
}

/// <summary>
/// NGUI's input camera. Nothing is touched or clicked here, so nothing is ever selected.
/// </summary>
public class UICamera : MonoBehaviour {
	public static GameObject selectedObject { get; set; }
}
