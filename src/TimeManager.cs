using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Timer 관리자.
/// </summary>
public class TimeManager : MonoBehaviour
{
    #region Singleton Property
    /// <summary>
    /// 인스턴스를 반환한다.
    /// </summary>
    public static TimeManager instance
    {
        // Returns null when GAMEManager is not yet created or already destroyed, so callers must
        // check before use.
        get { return GAMEManager.instance != null ? GAMEManager.instance.timeMgr : null; }
    }
    #endregion

    /// <summary>
    /// 현재 Timer 작동 중지 상태
    /// </summary>
    private bool isStop = false;
    /// <summary>
    /// Set by ModifyTimeScale and cleared by RestoreTimeScale; while set, further slowdowns are
    /// ignored rather than stacked.
    /// </summary>
    private bool isMod = false;
    /// <summary>
    /// 기본 타임 스케일
    /// </summary>
    private float defaultTimeScale = 1f;

    /// <summary>
    /// 현재 실행 중인 타이머의 리스트
    /// </summary>
    public Dictionary<string, Timer> timerList = new Dictionary<string, Timer>();
    /// <summary>
    /// 등록된 알람의 리스트
    /// </summary>
    private Dictionary<TimeInterval, Alarm> alarmList = new Dictionary<TimeInterval, Alarm>();

    /// <summary>
    /// 타이머 초기화
    /// </summary>
    /// <param name="timerId">타이머 ID</param>
    /// <param name="tType">타이머 타입</param>
    /// <param name="duration">지연 시간(초)</param>
    /// <param name="callback">실행 할 메소드</param>
    /// <param name="timeLabel">Text컴포넌트</param>
    public bool InitTimer(string timerId, TimerType tType, float duration = 0, EventDelegate callback = null, UILabel timeLabel = null)
    {
        if (timerList.ContainsKey(timerId))
        {
            // An existing timer of another type is dropped and rebuilt, because the count
            // direction and clock source are fixed at creation.
            if (timerList[timerId].type != tType)
                RemoveTimer(timerId);
            else
            {
                if (timeLabel != null)
                    timerList[timerId].timeLabel = timeLabel;
                // Init runs before the duration is set, so a zero duration keeps the previous
                // maxDuration instead of clearing it.
                timerList[timerId].Init();
                if (duration > 0)
                    timerList[timerId].maxDuration = duration;
                // A null callback keeps the existing finish callbacks; a non-null one replaces all
                // of them.
                if(callback != null)
                    timerList[timerId].SetOnFinishTimer(callback);
                return true;
            }
        }
        // New timers always take the given duration and callback, even when they are zero or null.
        Timer timer = Timer.Create(tType);
        timer.timerId = timerId;
        timer.Init();
        timer.maxDuration = duration;
        timer.SetOnFinishTimer(callback);
        timer.timeLabel = timeLabel;
        timerList.Add(timerId, timer);
        return true;
    }

    /// <summary>
    /// 타이머를 업데이트 한다.
    /// </summary>
    /// <param name="timerId">타이머 ID</param>
    /// <param name="tType">타이머 타입</param>
    /// <param name="duration">지연 시간(초)</param>
    /// <param name="callback">실행 할 메소드</param>
    public bool UpdateTimer(string timerId, TimerType tType, float duration = 0, EventDelegate callback = null, UILabel timeLabel = null)
    {
        // Unlike InitTimer, an existing timer is resumed without Init, so its elapsed time carries
        // over and duration is not changed.
        if (timerList.ContainsKey(timerId))
        {
            if (timerList[timerId].type != tType)
                RemoveTimer(timerId);
            else
            {
                if(callback != null)
                    timerList[timerId].SetOnFinishTimer(callback);
                if (timeLabel != null)
                    timerList[timerId].timeLabel = timeLabel;
                return timerList[timerId].Play();
            }
        }
        // The new timer is played without Init, so it starts from whatever state Timer.Create
        // leaves.
        Timer timer = Timer.Create(tType);
        timer.timerId = timerId;
        timer.maxDuration = duration;
        timer.SetOnFinishTimer(callback);
        timer.timeLabel = timeLabel;
        timerList.Add(timerId, timer);
        return timer.Play();
    }

    public Timer GetTimer(string timerId)
    {
        if (timerList.ContainsKey(timerId))
        {
            return timerList[timerId];
        }
        return null;
    }

    /// <summary>
    /// 타이머를 실행한다.
    /// </summary>
    /// <param name="timerId">타이머 ID</param>
    /// <returns>타이머가 존재하는가.</returns>
    public bool StartTimer(string timerId)
    {
        if (timerList.ContainsKey(timerId))
        {
            // Init before Play restarts the timer from zero instead of resuming it.
            timerList[timerId].Init();
            return timerList[timerId].Play();
        }
        return false;
    }

    /// <summary>
    /// 타이머를 중지한다.
    /// </summary>
    /// <param name="timerId">타이머 ID</param>
    public void PauseTimer(string timerId)
    {
        if (timerList.ContainsKey(timerId))
        {
            timerList[timerId].Stop();
        }
    }

    /// <summary>
    /// 타이머를 재개한다.
    /// </summary>
    /// <param name="timerId">타이머ID</param>
    public bool ResumeTimer(string timerId)
    {
        if (timerList.ContainsKey(timerId))
        {
            return timerList[timerId].Play();
        }
        return false;
    }

    /// <summary>
    /// 타이머를 멈추고 초기화한다.
    /// </summary>
    /// <param name="timerId">타이머 ID</param>
    public void StopTimer(string timerId)
    {
        if (timerList.ContainsKey(timerId))
        {
            timerList[timerId].Stop();
            timerList[timerId].Init();
        }
    }

    /// <summary>
    /// 타이머를 제거한다.
    /// </summary>
    /// <param name="timerId">타이머 ID</param>
    public void RemoveTimer(string timerId)
    {
        if (timerList.ContainsKey(timerId))
        {
            timerList[timerId].Stop();
            // The entry is nulled before removal; the null checks in PauseAll and ResumeAll also
            // tolerate such entries.
            timerList[timerId] = null;
            timerList.Remove(timerId);
        }
    }

    /// <summary>
    /// 타이머의 남은 시간을 반환한다.
    /// </summary>
    /// <param name="timerId">타이머 ID</param>
    /// <returns>남은 시간</returns>
    public float GetRemainTime(string timerId)
    {
        // -1 marks a missing timer, so callers cannot tell it from a real negative value.
        if (!timerList.ContainsKey(timerId))
            return -1;
        return timerList[timerId].remainTime;
    }

    /// <summary>
    /// 타이머의 경과 시간을 반환한다.
    /// </summary>
    /// <param name="timerId">타이머 ID</param>
    /// <returns>경과 시간</returns>
    public float GetPassedTime(string timerId)
    {
        if (!timerList.ContainsKey(timerId))
            return -1;
        return timerList[timerId].passedTime;
    }

    /// <summary>
    /// 모든 작동 중지
    /// </summary>
    public void PauseAll(bool withTimeScale = true)
    {
        // Only the first call stops the timers; later calls only switch the time scale, so
        // toggling withTimeScale while paused is allowed.
        if (!isStop)
        {
            if (withTimeScale)
                Time.timeScale = 0;
            else
                Time.timeScale = defaultTimeScale;
            foreach (KeyValuePair<string, Timer> kpTimer in timerList)
            {
                if (kpTimer.Value != null)
                    kpTimer.Value.Stop();
            }
            isStop = true;
        }
        else if (withTimeScale)
            Time.timeScale = 0;
        else
            Time.timeScale = defaultTimeScale;
    }

    /// <summary>
    /// 작동 중지 상태를 반환한다.
    /// </summary>
    /// <param name="withTimeScale">TimeScale 계산여부</param>
    /// <returns>중지 상태</returns>
    public bool IsStopAll(bool withTimeScale = true)
    {
        // With withTimeScale, the pause counts only while Time.timeScale is still 0, so a time
        // scale changed elsewhere ends it.
        if (isStop)
        {
            if (withTimeScale)
            {
                if (Time.timeScale == 0)
                    return true;
            }
            else
                return true;
        }
        return false;
    }

    /// <summary>
    /// 모든 타이머 작동 재개
    /// </summary>
    public void ResumeAll()
    {
        if (isStop)
        {
            // Resuming always restores the default scale, which also cancels any slowdown from
            // ModifyTimeScale while isMod stays set.
            Time.timeScale = defaultTimeScale;
            foreach (KeyValuePair<string, Timer> kpTimer in timerList)
            {
                if (kpTimer.Value != null)
                    kpTimer.Value.Play();
            }
            isStop = false;
        }
    }

    /// <summary>
    /// 게임 진행을 임시로 지연한다.
    /// </summary>
    /// <param name="timeScale">지연 값</param>
    public void ModifyTimeScale(float timeScale)
    {
        if (!isMod)
        {
            // The factor multiplies the default scale, e.g. 0.5 gives timeScale 0.5; it is ignored
            // while a previous slowdown is active.
            Time.timeScale = defaultTimeScale * timeScale;
            isMod = true;
        }
    }

    /// <summary>
    /// 게임 진행 상황을 되돌린다.
    /// </summary>
    public void RestoreTimeScale()
    {
        if (isMod)
        {
            Time.timeScale = defaultTimeScale;
            isMod = false;
        }
    }

    /// <summary>
    /// 정해진 시간간격에 의해 알람을 울리는 주기가 되는 이전 시간 반환
    /// </summary>
    /// <param name="interval">시간 간격</param>
    /// <returns>마지막으로 알람이 울려야할 시간</returns>
    public static DateTime GetLastTime(TimeInterval interval)
    {
        // Uses local time, so alarm boundaries follow the device clock and time zone.
        DateTime now = DateTime.Now;
        DateTime rTime = now;
        int nowhour = now.Hour;
        switch (interval)
        {
            case TimeInterval.TwoHour:
                // Rounds down to the last even hour, e.g. 13:40 gives 12:00 and 14:10 gives 14:00.
                if (nowhour % 2 > 0)
                    rTime -= new TimeSpan(1, 0, 0);
                break;
            case TimeInterval.FourHour:
                // Goes back to the last multiple of 4 hours, e.g. 11:25 minus 3 hours gives 08:00
                // after truncation.
                rTime -= new TimeSpan(nowhour % 4, 0, 0);
                break;
            case TimeInterval.HalfDay:
                // Boundaries are 00:00 and 12:00, e.g. 17:05 gives 12:00.
                rTime -= new TimeSpan(nowhour % 12, 0, 0);
                break;
            case TimeInterval.Day:
                rTime = DateTime.Today;
                return rTime;
        }
        // Drops minutes and seconds so the result lands exactly on the hour.
        rTime = new DateTime(rTime.Year, rTime.Month, rTime.Day, rTime.Hour, 0, 0);
        return rTime;
    }

    /// <summary>
    /// 정해진 시간간격에 의해 다음 알람이 울리는 시간 반환
    /// </summary>
    /// <param name="lastTime">마지막으로 알람이 울린 시간</param>
    /// <param name="interval">시간 간격</param>
    /// <returns>다음으로 알람이 울려야할 시간</returns>
    public static DateTime GetNextTime(DateTime lastTime, TimeInterval interval)
    {
        // Works from lastTime, not the clock, so repeated calls step forward one boundary at a
        // time.
        DateTime now = lastTime;
        DateTime rTime = lastTime;
        int nowhour = now.Hour;
        switch (interval)
        {
            case TimeInterval.TwoHour:
                // From an off-boundary odd hour it steps one hour, e.g. 13:xx gives 14:00, and
                // from an even hour two hours.
                if (nowhour % 2 == 0)
                    rTime = rTime.AddHours(2);
                else
                    rTime = rTime.AddHours(1);
                break;
            case TimeInterval.FourHour:
                // Steps to the next multiple of 4, e.g. 09:30 plus 3 hours gives 12:00; an exact
                // boundary moves a full 4 hours.
                rTime = rTime.AddHours(4 - nowhour % 4);
                break;
            case TimeInterval.HalfDay:
                // AddHours rolls across midnight, e.g. 18:00 plus 6 hours gives 00:00 the next
                // day.
                rTime = rTime.AddHours(12 - nowhour % 12);
                break;
            case TimeInterval.Day:
                rTime = rTime.AddDays(1);
                // Always the next midnight, whatever the time of day in lastTime.
                rTime = new DateTime(rTime.Year, rTime.Month, rTime.Day, 0, 0, 0);
                return rTime;
        }
        rTime = new DateTime(rTime.Year, rTime.Month, rTime.Day, rTime.Hour, 0, 0);
        return rTime;
    }

    /// <summary>
    /// All four alarms exist before any SetAlarm call, so GetAlarm returns non-null for these
    /// intervals.
    /// </summary>
    private void Awake()
    {
        InitAlarm(TimeInterval.Day);
        InitAlarm(TimeInterval.TwoHour);
        InitAlarm(TimeInterval.FourHour);
        InitAlarm(TimeInterval.HalfDay);
    }

    private void InitAlarm(TimeInterval interval, bool repeat = true)
    {
        // An interval is registered once; later calls keep the existing alarm and its repeat flag.
        if (!alarmList.ContainsKey(interval))
        {
            Alarm alarm = new Alarm();
            alarm.Init(interval, repeat);
            alarmList.Add(interval, alarm);
        }
    }

    /// <summary>
    /// 매 정시마다 울리는 알람을 등록한다.
    /// </summary>
    /// <param name="interval">알람이 울리는 간격</param>
    public void SetAlarm(TimeInterval interval, EventDelegate.Callback callback)
    {
        if (!alarmList.ContainsKey(interval))
            InitAlarm(interval);
        // Each call adds another callback wrapper; nothing here removes duplicates.
        alarmList[interval].AddOnAlarm(new EventDelegate(callback));
    }

    public Alarm GetAlarm(TimeInterval interval)
    {
        if (alarmList.ContainsKey(interval))
        {
            return alarmList[interval];
        }
        return null;
    }
}
