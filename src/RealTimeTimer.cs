/*
 * A timer driven by the wall clock rather than frame time, with its start time kept in PlayerPrefs
 * under timerId in the yyyy/MM/dd HH:mm:ss format. Init stamps the current time as the start. Play
 * reloads the stored start and runs a coroutine on TimeManager that refreshes the label every 0.1
 * seconds until the duration has passed. It then runs the finish callbacks and removes the timer
 * from TimeManager.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class RealTimeTimer : Timer {
    DateTime startTime;
    public override TimerType type {
        get {
            if (isIncreased) return TimerType.RealTimeIncrease;
            else return TimerType.RealTimeDecrease;
        }
    }
    /// <summary>
    /// Goes negative once the duration has passed, since nothing clamps it.
    /// </summary>
    public override float remainTime {
        get { return (maxDuration - passedTime); }
    }

    public override float passedTime {
        get { return (float)(DateTime.Now - startTime).TotalSeconds; }
    }

    public override void Init() {
        PlayerPrefs.SetString(timerId, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));

        string _savedTime = PlayerPrefs.GetString(timerId, string.Empty);
        if (string.IsNullOrEmpty(_savedTime)) return;

        startTime = DateTime.ParseExact(_savedTime, "yyyy/MM/dd HH:mm:ss", null);
        UpdateTimeLabel(GetTimeText());
    }

    public override bool Play() {
        string _savedTime = PlayerPrefs.GetString(timerId, string.Empty);
        if (string.IsNullOrEmpty(_savedTime)) return false;

        startTime = DateTime.ParseExact(_savedTime, "yyyy/MM/dd HH:mm:ss", null);
        // Only one coroutine runs per timer; calling Play again only reloads startTime.
        if (timer == null) {
            timer = TimeManager.instance.StartCoroutine(PlayTimer());
        }
        return true;
    }

    public override void Stop() {
        if (timer != null) {
            TimeManager.instance.StopCoroutine(timer);
            timer = null;
        }
        UpdateTimeLabel(string.Empty);
    }

    protected override string GetTimeText() {
        TimeSpan _t = DateTime.Now - startTime;
        // When counting down, the label shows maxDuration minus the elapsed time. For example, 60
        // seconds with 20 elapsed shows 40 seconds.
        if (!isIncreased) {
            TimeSpan _maxTime = new TimeSpan(0, 0, (int)maxDuration);
            _t = _maxTime - _t;
        }

        return Commons.GetDateViewString(_t);
    }

    IEnumerator PlayTimer() {
        TimeSpan _t = DateTime.Now - startTime;
        // A maxDuration of 0 keeps the loop running until Stop is called.
        while (maxDuration == 0 || _t.TotalSeconds < maxDuration) {
            UpdateTimeLabel(GetTimeText());
            yield return new WaitForSeconds(0.1f);
            _t = DateTime.Now - startTime;
        }
        for (int i = 0; i < OnFinishTimers.Count; i++) {
            OnFinishTimers[i].Execute();
        }
        yield return null;
        TimeManager.instance.RemoveTimer(timerId);
    }
}
