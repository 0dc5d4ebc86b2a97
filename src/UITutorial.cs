using UnityEngine;

/// <summary>
/// The tutorial overlay of the current scene: points at the UI the player is to touch next.
/// While it is shown the back key is ignored.
/// </summary>
public class UITutorial : MonoBehaviour {
	public static UITutorial instance {
		get {
			if (MainUIManager.realInstance != null)
				return MainUIManager.realInstance.tutorialPanel;
			if (StageUIManager.realInstance != null)
				return StageUIManager.realInstance.tutorialPanel;
			return null;
		}
	}

	public GameObject[] tutorialBtns;	// UIs a tutorial step can point at
	public Transform pointer;

	/// <summary>
	/// Shows the overlay pointing at target (moved by offset); null hides it.
	/// </summary>
	public void SetReference(GameObject target, Vector3? offset = null) {
		if (target == null) {
			gameObject.SetActive(false);
			return;
		}
		gameObject.SetActive(true);
		if (pointer != null)
			pointer.position = target.transform.position + (offset ?? Vector3.zero);
	}
}
