using System;
using UnityEngine;

/// <summary>
/// Shows the time left until an alarm rings, kept up to date until cleared.
/// </summary>
public class UIAlarmTimeView : MonoBehaviour {
	public UILabel timeLabel;

	private Alarm alarm;

	/// <summary>
	/// A null alarm (an interval that has none) shows nothing.
	/// </summary>
	public void SetAlarm(Alarm alarm) {
		this.alarm = alarm;
		Show();
	}

	public void Clear() {
		alarm = null;
		Show();
	}

	void Update() {
		if (alarm != null)
			Show();
	}

	private void Show() {
		if (timeLabel != null)
			timeLabel.text = alarm != null ? Commons.GetDateViewString(alarm.nextTime - DateTime.Now) : string.Empty;
	}
}
