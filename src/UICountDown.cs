using System.Collections;
using UnityEngine;

/// <summary>
/// Counts whole seconds of game time down on a label, then runs its callback and hides itself.
/// </summary>
public class UICountDown : MonoBehaviour {
	public UILabel countLabel;

	private IEnumerator counting;

	/// <summary>
	/// A new count replaces one still running, whose callback is then never run.
	/// </summary>
	public void StartCountDown(int time, EventDelegate.Callback callback) {
		if (counting != null)
			StopCoroutine(counting);
		counting = CountDown(time, callback);
		StartCoroutine(counting);
	}

	private IEnumerator CountDown(int time, EventDelegate.Callback callback) {
		for (int t = time; t > 0; t--) {
			if (countLabel != null) countLabel.text = t.ToString();
			yield return new WaitForSeconds(1f);
		}
		counting = null;
		callback();
		gameObject.SetActive(false);
	}
}
