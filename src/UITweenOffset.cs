/*
 * Moves a UIPanel's clipOffset linearly from 'from' to 'to' over duration seconds after
 * startDelay, timed in scaled or unscaled time. It then snaps to 'to' and runs onFinish.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITweenOffset : MonoBehaviour 
{
    public UIPanel panel;
    public Vector2 from;
    public Vector2 to;
    public float startDelay;
    public float duration;
    public bool useTimeScale;

    public List<EventDelegate> onFinish = new List<EventDelegate>();

    private System.Collections.IEnumerator tween;

    public void PlayForward()
    {
        if (tween != null)
            StopCoroutine(tween);

        tween = TweenOffset();

        StartCoroutine(tween);
    }

    public void SetOnFinish(EventDelegate finishCallback)
    {
        onFinish.Clear();
        onFinish.Add(finishCallback);
    }

    private System.Collections.IEnumerator TweenOffset()
    {
        Vector2 curr = from;
        Vector2 speed = (to - from) / duration;
        float deltaTime = 0;
        
        SetOffset(from);

        if (useTimeScale)
        {
            // useTimeScale decides whether the delay follows Time.timeScale or real time.
            yield return new WaitForSeconds(startDelay);
        }
        else
        {
            yield return new WaitForSecondsRealtime(startDelay);
        }

        // Each axis is done once curr minus to has the same sign as the speed on that axis.
        // Mathf.Sign(0) is 1, so an axis that does not move never keeps the loop going: from (0,0)
        // to (100,0), only x matters, and the loop ends once x reaches 100.
        while (Mathf.Sign(curr.x - to.x) != Mathf.Sign(speed.x) || Mathf.Sign(curr.y - to.y) != Mathf.Sign(speed.y))
        {
            SetOffset(curr);

            if (useTimeScale)
            {
                yield return new WaitForSeconds(Time.deltaTime);
                deltaTime += Time.deltaTime;
            }
            else
            {
                yield return new WaitForSecondsRealtime(Time.unscaledDeltaTime);
                deltaTime += Time.unscaledDeltaTime;
            }

            // Position comes from total elapsed time rather than small steps, so per-frame errors
            // do not add up.
            curr = from + speed * deltaTime;
        }
        
        SetOffset(to);

        EventDelegate.Execute(onFinish);
    }

    private void SetOffset(Vector2 offset)
    {
        panel.clipOffset = offset;
    }
}
