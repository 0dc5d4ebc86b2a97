using UnityEngine;
using System.Collections;

/// <summary>
/// 특정 게임 플레이 타임을 표시해주는 타이머.
/// </summary>
public class GameTimeTimer : Timer
{
	private const string timeStrFormat = "{0:00}:{1:00}";

	private float stopTime;
	private bool isStopped;

	/// <summary>
	/// startTime stays negative until Init sets it from Time.time, so Play returns false before
	/// Init.
	/// </summary>
	private float startTime = -1f;

	public GameTimeTimer() { }

	public override TimerType type
	{
		get { return isIncreased ? TimerType.GameTimeIncrease : TimerType.GameTimeDecrease; }
	}

	public override float remainTime
	{
		get { return maxDuration - passedTime; }
	}

	public override float passedTime
	{
		get { return Time.time - startTime; }
	}

	public override void Init()
	{
		isStopped = false;
		stopTime = 0f;
		startTime = Time.time;

        UpdateTimeLabel(GetTimeText());
	}

	/// <summary>
	/// 타이머 재생 (실패 시 타이머가 초기화되어 있지 않은 상태이다.)
	/// </summary>
	public override bool Play()
	{
		if(startTime < 0f)
			return false;

		// Resuming after Stop moves startTime forward by the paused span: stopped at 10s and
		// played at 14s, startTime gains 4s, so passedTime leaves out the pause.
		if(isStopped && stopTime > 0f)
			startTime += Time.time - stopTime;

		isStopped = false;

		// This check keeps a second Play from starting another coroutine.
		if(timer == null)
			timer = TimeManager.instance.StartCoroutine(PlayTimer());

		return true;
	}

	/// <summary>
	/// 타이머 정지 (remainTime/passedTime 유지)
	/// </summary>
	public override void Stop()
	{
		if(timer != null)
		{
			TimeManager.instance.StopCoroutine(timer);
			timer = null;
		}

		isStopped = true;
		stopTime = Time.time;
	}

	protected override string GetTimeText()
	{
		float t = 0f;

		if(isIncreased)
			t = passedTime;
		else
			t = remainTime;

		return GetTimeText(t);
	}

	private string GetTimeText(float seconds)
	{
		int intSeconds = Mathf.FloorToInt(seconds);

		// Worked example: 125.7 seconds floors to 125, giving "02:05".
		return string.Format(timeStrFormat, intSeconds / 60, intSeconds % 60);
	}

	private IEnumerator PlayTimer()
	{
		// A maxDuration of zero makes the loop never end, so the finish callbacks never run.
		while(maxDuration == 0f || passedTime <= maxDuration)
		{
			UpdateTimeLabel(GetTimeText());

			yield return new WaitForSeconds(0.1f);
		}

		// The last tick can overshoot maxDuration, so the final label is pinned to the exact end
		// value.
		if(isIncreased)
			UpdateTimeLabel(GetTimeText(maxDuration));
		else
			UpdateTimeLabel(GetTimeText(0f));

        for (int i = 0; i < OnFinishTimers.Count; i++)
        {
            if (OnFinishTimers[i] == null)
            {
                // After RemoveAt the next entry shifts into index i, so --i keeps it from being
                // skipped.
                OnFinishTimers.RemoveAt(i);
                --i;
            }
            else
                OnFinishTimers[i].Execute();
        }

        // note. 자신을 호출한 함수가 끝나고 실행되도록 yield return null를 사용한다. 이 부분은 수정할 부분이 아니다.
        yield return null;
		TimeManager.instance.RemoveTimer (timerId);
	}
}
