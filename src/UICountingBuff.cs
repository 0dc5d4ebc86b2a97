/*
 * Buff spent by use. Each Use subtracts the used amount (isAmount) or 1 from value, and at zero or
 * below the buff removes itself. A negative starting value is never consumed, and overdrawing
 * returns false, which makes Use return 0.
 */
using UnityEngine;

public class UICountingBuff : UIBuff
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

            if(value < 0)
            {
                return false;
            }

            return true;
        }

        return true;
    }
}
