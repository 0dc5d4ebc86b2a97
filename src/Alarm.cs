using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rings at each boundary of its interval (local time, as TimeManager computes it) and runs the
/// callbacks added to it; a repeating alarm then waits for the next boundary.
/// </summary>
public class Alarm {
	public DateTime nextTime { get; private set; }

	private TimeInterval interval;
	private bool repeat;
	private DateTime lastTime;
	private List<EventDelegate> onAlarm = new List<EventDelegate>();
	private Coroutine ticking;

	public void Init(TimeInterval interval, bool repeat) {
		this.interval = interval;
		this.repeat = repeat;
		SetTimes();
	}

	public void AddOnAlarm(EventDelegate del) {
		onAlarm.Add(del);
		if (ticking == null && TimeManager.instance != null)
			ticking = TimeManager.instance.StartCoroutine(Tick());
	}

	private void SetTimes() {
		lastTime = TimeManager.GetLastTime(interval);
		nextTime = TimeManager.GetNextTime(lastTime, interval);
	}

	private IEnumerator Tick() {
		// TimeManager gives no boundary for the longer intervals (next equals last): those never ring.
		while (nextTime > lastTime) {
			while (DateTime.Now < nextTime)
				yield return new WaitForSecondsRealtime(1f);
			for (int i = 0; i < onAlarm.Count; i++)
				onAlarm[i].Execute();
			if (!repeat)
				break;
			SetTimes();
		}
		ticking = null;
	}
}
