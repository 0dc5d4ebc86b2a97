/*
 * Keeps a float value within 0 to maxValue, mirrors it on a progress bar and label, and can change
 * it every frame. Every assignment to currValue clamps the value, updates the floored integer,
 * fires onIntValueChange when that integer changes, and redraws. changePerSec and doChange
 * together start or stop the per-frame coroutine.
 */
using UnityEngine;
using System.Collections;

public class UIGaugeBar : MonoBehaviour
{
    public UIProgressBar bar;
    public UILabel valueLabel;
    public float maxValue;
    float _currValue;
    public int currIntValue = 0;
    float _changePerSec = 0f;
    bool _doChange = false;
    Coroutine change;
    public bool overMaxValue;
    public bool removeIfEmpty;
    public bool removeIfFull;
    public bool simpleText;
    public EventDelegate onIntValueChange;

    public float currValue
    {
        get { return _currValue; }
        set
        {
            // 초과해도 되는 경우 체크
            if (value > maxValue)
            {
                if (overMaxValue)
                {
                    _currValue = value;
                }
                else
                {
                    _currValue = maxValue;
                }
            }
            else if(value <= 0)
            {
                _currValue = 0;
            }
            else
            {
                _currValue = value;
            }

            // Example: 7.9 floors to 7, so the callback fires only when 7 is crossed, not on every
            // fractional change.
            int floor = Mathf.FloorToInt(_currValue);
            if (currIntValue != floor)
            {
                currIntValue = floor;
                if (onIntValueChange != null)
                {
                    onIntValueChange.Execute();
                }
            }

            Show();
        }
    }

    public float changePerSec
    {
        get { return _changePerSec; }
        set
        {
            _changePerSec = value;
            if (_changePerSec != 0 && doChange && change == null)
            {
                // The coroutine runs on UIManager's instance, so it keeps running when Show
                // deactivates this gauge's own object.
                change = UIManager.instance.StartCoroutine(ChangeValue());
            }
        }
    }

    public bool doChange
    {
        get { return _doChange; }
        set
        {
            _doChange = value;
            // 실행해야 하고 양이 0이 아니면
            if (_doChange && changePerSec != 0)
            {
                if (change == null)
                {
                    change = UIManager.instance.StartCoroutine(ChangeValue());
                }
            }
            // 그렇지 않으면 중지
            else
            {
                if (change != null)
                {
                    UIManager.instance.StopCoroutine(change);
                    change = null;
                }
            }
        }
    }

    void Awake()
    {
        // This redraws once so that a gauge starting empty or full can hide itself immediately.
        if (removeIfEmpty || removeIfFull)
            Show();
    }

    public void Init(float max, float curr, float changeValue = 0, bool startChange = false)
    {
        // max is set first so that curr is clamped against the new limit. doChange is set last, so
        // the coroutine starts only when startChange is true and changeValue is nonzero.
        maxValue = max;
        currValue = curr;
        changePerSec = changeValue;
        doChange = startChange;
    }

    // 계산해본 후 덧셈
    public bool AddValue(float value, bool forced = true)
    {
        // 덧셈해도 최대치 이하이면
        if (currValue + value <= maxValue)
            currValue += value;  // 덧셈
        else if (forced) // 그렇지 않고 강제일 때
            currValue = maxValue;
        else // 그렇지 않고 강제가 아닐 때
            return false;

        // Example: current 8, max 10, adding 5 gives 10 when forced; unforced it returns false and
        // leaves the value at 8.
        return true;
    }

    // 계산해본 후 뺄셈
    public bool ReduceValue(float value, bool forced = true)
    {
        // 현재 값이 빼는 값 이상이면
        if (currValue >= value)
            currValue -= value;  // 뺄셈
        else if (forced) // 그렇지 않고 강제일 때
            currValue = 0;
        else // 그렇지 않고 강제가 아닐 때
            return false;

        // Unforced, a reduction larger than the current value returns false and leaves the value
        // unchanged.
        return true;
    }

	public virtual void Show()
	{
		// 가득 찬 상태일 때 바 없애는 설정값
		if (currValue == maxValue && removeIfFull)
		{
			gameObject.SetActive(false);
		}
		// 비어있을 때 바 없애는 설정값
		else if (currValue == 0 && removeIfEmpty)
		{
			gameObject.SetActive(false);
		}
		// 자 이제 있어야 할 상황
		else
		{
			if (!gameObject.activeSelf)
				gameObject.SetActive(true);
		}

        bar.value = currValue / maxValue;
        if (valueLabel != null)
        {
            if (simpleText)
            {
                valueLabel.text = currIntValue.ToString("F0");
            }
            else
            {
                valueLabel.text = currIntValue.ToString("F0") + " / " + maxValue.ToString("F0");
            }
        }
    }

    IEnumerator ChangeValue()
    {
        while (changePerSec != 0)
        {
            currValue += changePerSec * Time.deltaTime;
            yield return null;
        }
        // The loop exits once changePerSec becomes zero, and the handle is cleared so that a later
        // nonzero rate can start a new run.
        change = null;
    }

    public void SetSize(int width, int height)
    {
        bar.backgroundWidget.width = width;
        bar.backgroundWidget.height = height;
    }
}
