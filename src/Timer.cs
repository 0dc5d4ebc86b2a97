using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 레이블을 이용한 타이머
/// </summary>
public abstract class Timer
{
    #region Timer ID
    public const string StagePlayTimerID = "StagePlayTime";
    public const string StageAlertTimerID = "StageAlertTime";
    #endregion

    /// <summary>
    /// 타이머 ID
    /// </summary>
    public string timerId = string.Empty;
    /// <summary>
    /// 타이머 타입
    /// </summary>
    public abstract TimerType type { get; }
    /// <summary>
    /// 진행 중인 타이머가 증가하는가
    /// </summary>
    public bool isIncreased = true;
    /// <summary>
    /// 시간 표시 레이블
    /// </summary>
    public UILabel timeLabel;
    /// <summary>
    /// 해당 타이머의 코루틴
    /// </summary>
    protected Coroutine timer;
    /// <summary>
    /// 실행 중인가
    /// </summary>
    public virtual bool isPlaying
    {
        // A timer counts as playing only while its coroutine reference is held, so subclasses must
        // clear it when they stop.
        get { return timer != null; }
    }
    /// <summary>
    /// 타이머의 최대 시간
    /// </summary>
    public float maxDuration;
    /// <summary>
    /// 타이머의 남은 시간
    /// </summary>
    public abstract float remainTime { get; }
    /// <summary>
    /// 타이머의 경과 시간
    /// </summary>
    public abstract float passedTime { get; }
    /// <summary>
    /// 타이머 종료시 실행되는 메소드
    /// </summary>
    public List<EventDelegate> OnFinishTimers = new List<EventDelegate>();

    /// <summary>
    /// 타이머 생성 메소드
    /// </summary>
    /// <param name="tType">타이머 종류</param>
    /// <returns>Timer 인스턴스</returns>
    public static Timer Create(TimerType tType)
    {
        // Stays null for any TimerType not listed, and TimeManager would then fail on the next
        // field assignment.
        Timer timer = null;
        switch (tType)
        {
            case TimerType.RealTimeIncrease:
                timer = new RealTimeTimer();
                timer.isIncreased = true;
                break;
            case TimerType.RealTimeDecrease:
                timer = new RealTimeTimer();
                timer.isIncreased = false;
                break;
            case TimerType.GameTimeIncrease:
                timer = new GameTimeTimer();
                timer.isIncreased = true;
                break;
            case TimerType.GameTimeDecrease:
                timer = new GameTimeTimer();
                timer.isIncreased = false;
                break;
        }
        return timer;
    }

    public abstract void Init();
    public abstract bool Play();
    public abstract void Stop();
    protected abstract string GetTimeText();
    /// <summary>
    /// 타이머 글씨를 세팅해주는 메소드
    /// </summary>
    public void UpdateTimeLabel(string timeText)
    {
        if (timeLabel != null)
            timeLabel.text = timeText;
    }

    /// <summary>
    /// 타이머 완료시 실행될 메소드의 이벤트 타입을 설정한다.
    /// </summary>
    /// <param name="callback">실행할 메소드</param>
    public void SetOnFinishTimer(EventDelegate callback)
    {
        // Replaces every existing callback; if callback is null, the list holds a single null
        // entry.
        OnFinishTimers.Clear();
        OnFinishTimers.Add(callback);
    }
    /// <summary>
    /// 타이머 완료시 실행될 메소드의 이벤트 타입을 추가한다.
    /// </summary>
    /// <param name="callback">실행할 메소드</param>
    public void AddOnFinishTimer(EventDelegate callback)
    {
        // Duplicates are matched by target and method name, so the same method on another object
        // is still added.
        for (int oc = 0; oc < OnFinishTimers.Count; oc++)
        {
            if (OnFinishTimers[oc].methodName == callback.methodName && OnFinishTimers[oc].target == callback.target)
                return;
        }
        OnFinishTimers.Add(callback);
    }
}
