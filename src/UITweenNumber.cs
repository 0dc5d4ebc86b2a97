/*
 * Counts an integer label from 'from' to 'to' over duration seconds, adding the prefix and
 * postfix. The count starts from 'from' at each PlayForward, ends exactly on 'to', and then runs
 * the onFinish callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UITweenNumber : MonoBehaviour 
{
    public UILabel numberLabel;
    public int from;
    public int to;
    public float duration;
    public string prefix;
    public string postfix;
    public List<EventDelegate> onFinish = new List<EventDelegate>();

    private IEnumerator tween;

    private void Start()
    {
        // Shows the starting number before any tween is played.
        SetLabel(from);
    }

    public void PlayForward()
    {
        if (tween != null)
            StopCoroutine(tween);

        tween = TweenNumber();

        StartCoroutine(tween);
    }

    /// <summary>
    /// Replaces every existing callback with the single one given.
    /// </summary>
    public void SetOnFinish(EventDelegate finishCallback)
    {
        onFinish.Clear();
        onFinish.Add(finishCallback);        
    }

    private IEnumerator TweenNumber()
    {
        int curr = from;
        // Units per second, for example 0 to 100 over 2 seconds gives 50, so the label reads 25
        // after 0.5 seconds.
        float speed = (to - from) / duration;
        float deltaTime = 0;

        if (from < to)
        {
            while (curr < to)
            {
                SetLabel(curr);
                                
                yield return null;

                deltaTime += Time.deltaTime;
                // Flooring always moves the value down, so counts toward a lower target step past
                // it, and the final SetLabel snaps to 'to'.
                curr = from + Mathf.FloorToInt(speed * deltaTime);
            }
        }
        else
        {
            // When from equals to, neither loop runs and the label is set straight to 'to'.
            while (curr > to)
            {
                SetLabel(curr);
                
                yield return null;

                deltaTime += Time.deltaTime;
                curr = from + Mathf.FloorToInt(speed * deltaTime);
            }
        }

        SetLabel(to);

        tween = null;

        for (int i = 0; i < onFinish.Count; i++)
            onFinish[i].Execute();
    }

    private void SetLabel(int value)
    {
        numberLabel.text = prefix + value + postfix;
    }
}
