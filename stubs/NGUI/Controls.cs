// Stand-in of NGUI's controls (UIButton, UIButtonColor, UIToggle, UIInput, UIProgressBar, UICamera):
// a small working replacement written from the game's callers. No input arrives here: controls hold
// their state, run their EventDelegate lists when their value changes, and a button runs onClick
// when OnClick is called on it (NGUI's click message).
using System.Collections.Generic;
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
	public List<EventDelegate> onClick = new List<EventDelegate>();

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

	public void OnClick() {
		if (mEnabled) EventDelegate.Execute(onClick);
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
/// A checkbox or tab. Toggles sharing a non-zero group are exclusive: turning one on turns the
/// others off. onChange runs for each toggle whose value changed (unless notify is false).
/// </summary>
public class UIToggle : UIWidgetContainer {
	public int group;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive;

	public bool value {
		get { return mIsActive; }
		set { Set(value, true); }
	}

	public void Set(bool state, bool notify = true) {
		if (mIsActive == state) return;
		if (state && group != 0) {
			foreach (UIToggle other in FindObjectsOfType<UIToggle>()) {
				if (other != this && other.group == group && other.mIsActive) other.Set(false, notify);
			}
		}
		mIsActive = state;
		if (notify) EventDelegate.Execute(onChange);
	}
}

/// <summary>
/// A text field: its value is shown on its label, and onChange runs when the value changes.
/// </summary>
public class UIInput : MonoBehaviour {
	public UILabel label;
	public bool selectAllTextOnFocus = true;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	string mValue = "";

	public string value {
		get { return mValue; }
		set { Set(value, true); }
	}

	public void Set(string value, bool notify = true) {
		value = value ?? "";
		if (mValue == value) return;
		mValue = value;
		if (label != null) label.text = value;
		if (notify) EventDelegate.Execute(onChange);
	}

	/// <summary>
	/// No keyboard focus exists here, so there is nothing to release.
	/// </summary>
	public void RemoveFocus() {
	}
}

/// <summary>
/// A bar whose value is kept within 0..1; onChange runs when it changes.
/// </summary>
public class UIProgressBar : UIWidgetContainer {
	public UIWidget backgroundWidget;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	float mValue = 1f;

	public float value {
		get { return mValue; }
		set {
			float v = value < 0f ? 0f : (value > 1f ? 1f : value);
			if (mValue == v) return;
			mValue = v;
			EventDelegate.Execute(onChange);
		}
	}
}

/// <summary>
/// NGUI's input camera. Nothing is touched or clicked here, so nothing is ever selected.
/// </summary>
public class UICamera : MonoBehaviour {
	public static GameObject selectedObject { get; set; }
}
