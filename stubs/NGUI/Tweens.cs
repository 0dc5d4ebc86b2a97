// Stand-in of NGUI's tweens (UITweener, TweenPosition, TweenScale, TweenRotation, TweenAlpha,
// TweenColor): a small working replacement written from the game's callers. An enabled tween moves
// its factor each frame (unscaled time), after its delay, through its curve,
// and applies the value to its transform or widget; a Once tween disables itself at its end and
// runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour {
	public enum Style {
		Once,
		Loop,
		PingPong,
	}

	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor;
	float mDirection = 1f;
	bool mStarted;
	float mDelayLeft;

	protected virtual void Update() {
		float delta = Time.unscaledDeltaTime;
		if (!mStarted) {
			mStarted = true;
			mDelayLeft = delay;
		}
		if (mDelayLeft > 0f) {
			mDelayLeft -= delta;
			if (mDelayLeft > 0f) return;
			delta = -mDelayLeft;
		}
		mFactor += (duration > 0f ? delta / duration : 1000f) * mDirection;
		if (style == Style.Loop) {
			if (mFactor > 1f || mFactor < 0f) mFactor -= (float)System.Math.Floor(mFactor);
		}
		else if (style == Style.PingPong) {
			if (mFactor > 1f) {
				float over = mFactor - (float)System.Math.Floor(mFactor);
				mFactor = 1f - over;
				mDirection = -mDirection;
			}
			else if (mFactor < 0f) {
				float over = -mFactor;
				mFactor = over - (float)System.Math.Floor(over);
				mDirection = -mDirection;
			}
		}
		else if (mDirection > 0f ? mFactor >= 1f : mFactor <= 0f) {
			mFactor = Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
			return;
		}
		Sample(mFactor, false);
	}

	public void Play(bool forward) {
		mDirection = forward ? 1f : -1f;
		if (!enabled) {
			enabled = true;
			mStarted = false;
		}
	}

	public void PlayForward() {
		Play(true);
	}

	public void PlayReverse() {
		Play(false);
	}

	/// <summary>
	/// Back to the start of the current direction (from, or to when playing in reverse), applied
	/// at once; the delay counts again.
	/// </summary>
	public void ResetToBeginning() {
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	public void AddOnFinished(EventDelegate del) {
		EventDelegate.Add(onFinished, del);
	}

	public void SetOnFinished(EventDelegate del) {
		EventDelegate.Set(onFinished, del);
	}

	public void RemoveOnFinished(EventDelegate del) {
		EventDelegate.Remove(onFinished, del);
	}

	void Sample(float factor, bool isFinished) {
		float value = Clamp01(factor);
		if (animationCurve != null) value = animationCurve.Evaluate(value);
		OnUpdate(value, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	static float Clamp01(float value) {
		return value < 0f ? 0f : (value > 1f ? 1f : value);
	}

	protected static Vector3 Lerp(Vector3 from, Vector3 to, float factor) {
		return from + (to - from) * factor;
	}
}

public class TweenPosition : UITweener {
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished) {
		transform.localPosition = Lerp(from, to, factor);
	}
}

public class TweenScale : UITweener {
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished) {
		transform.localScale = Lerp(from, to, factor);
	}

	public void SetEndToCurrentValue() {
		to = transform.localScale;
	}
}

/// <summary>
/// Turns through the Euler angles between from and to.
/// </summary>
public class TweenRotation : UITweener {
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished) {
		transform.localRotation = Quaternion.Euler(Lerp(from, to, factor));
	}
}

/// <summary>
/// Fades the widget or panel on its object.
/// </summary>
public class TweenAlpha : UITweener {
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor, bool isFinished) {
		UIRect rect = GetComponent<UIRect>();
		if (rect != null) rect.alpha = from + (to - from) * factor;
	}
}

/// <summary>
/// Colours the widget on its object.
/// </summary>
public class TweenColor : UITweener {
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float factor, bool isFinished) {
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) {
			widget.color = new Color(from.r + (to.r - from.r) * factor, from.g + (to.g - from.g) * factor,
				from.b + (to.b - from.b) * factor, from.a + (to.a - from.a) * factor);
		}
	}
}
