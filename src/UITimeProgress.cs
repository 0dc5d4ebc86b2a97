using UnityEngine;

/// <summary>
/// A bar following a timer: the part of its duration that has passed.
/// </summary>
public class UITimeProgress : MonoBehaviour {
	public UIProgressBar bar;

	private Timer timer;

	public void SetTimer(Timer timer) {
		this.timer = timer;
		UpdateProgress();
	}

	void Update() {
		UpdateProgress();
	}

	/// <summary>
	/// A timer without a duration (0 runs without end) leaves the bar as it is.
	/// </summary>
	private void UpdateProgress() {
		if (timer != null && timer.maxDuration > 0f)
			bar.value = timer.passedTime / timer.maxDuration;
	}
}
