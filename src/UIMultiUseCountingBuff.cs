/*
 * Counting version of the shared buff: one value is spent by uses from any listed unit. The rules
 * match UICountingBuff: a negative value is never consumed, and zero or less removes the buff from
 * all units.
 */
using UnityEngine;

public class UIMultiUseCountingBuff : UIMultiUseBuff
{
    public bool isAmount = true;

    protected override bool OnUse(float use)
    {
        if (value < 0)
            return true;

        if (isAmount)
            value -= use;
        else
            value -= 1;

        if (value <= 0)
        {
            Remove();

            if (value < 0)
            {
                return false;
            }

            return true;
        }

        return true;
    }
}
