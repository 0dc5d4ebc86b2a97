using UnityEngine;

/// <summary>
/// A screen or popup kept on UIManager's UI stack. Opening pushes it first, which closes the open
/// UIs of its level and above, and only then marks it open; closing marks it closed before it is
/// popped, so the pop does not close it a second time.
/// </summary>
public class UIBase : MonoBehaviour {
	public int uiLevel;			// stack depth: opening closes the open UIs of this level and above
	public bool doQuit;			// the back key on this UI asks to quit the game instead of closing it

	public bool isOpened { get; private set; }
	/// <summary>
	/// While locked (a chest breaking, a wheel turning...) the back key leaves the UI open.
	/// </summary>
	public bool uiLock { get; protected set; }

	public void Open() {
		OnOpen();
	}

	/// <summary>
	/// Closing a UI that is not open only hides it.
	/// </summary>
	public void Close() {
		if (isOpened)
			OnClose();
		else
			gameObject.SetActive(false);
	}

	/// <summary>
	/// The back key: closes this UI and returns true, unless it is locked (true, stays open) or
	/// asks to quit (false).
	/// </summary>
	public bool DoBack() {
		if (doQuit)
			return false;
		if (!uiLock)
			Close();
		return true;
	}

	protected virtual void OnOpen() {
		UIManager.instance.PushUIStack(this);
		isOpened = true;
		gameObject.SetActive(true);
	}

	protected virtual void OnClose() {
		isOpened = false;
		UIManager.instance.PopUIStack(this);
		gameObject.SetActive(false);
	}
}
