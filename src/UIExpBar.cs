/*
 * Adds max-level display modes to the gauge bar on top of the base Show. A maxValue of zero or
 * below replaces the ratio and text that base.Show set.
 */
using UnityEngine;

public class UIExpBar : UIGaugeBar
{
    public bool showOverCount;

    public override void Show()
    {
        base.Show();

        // level max way 1
        if (maxValue == 0)
        {
            // With maxValue 0 the base ratio is meaningless, so the bar is forced full. For
            // example, 120 with showOverCount gives "120 / MAX".
            bar.value = 1f;
            if (valueLabel != null)
            {
                if (showOverCount)
                {
                    valueLabel.text = currIntValue + " / MAX";
                }
                else
                {
                    valueLabel.text = "MAX";
                }
            }
        }
        // level max way 2
        else if (maxValue < 0)
        {
            // Here the bar is full only when currIntValue is above zero, and the label always ends
            // in "/ 0".
            if (currIntValue > 0)
            {
                bar.value = 1f;
            }
            else
            {
                bar.value = 0f;
            }
            if (valueLabel != null)
            {
                valueLabel.text = currIntValue + " / 0";
            }
        }
    }
}
