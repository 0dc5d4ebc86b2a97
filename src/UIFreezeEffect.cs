/*
 * Hits a single unit once, stuns it for durationTime and keeps this object alive for that long. If
 * the target is gone or not targettable, or the stun is refused, it is destroyed at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIFreezeEffect : UITargetEffect
{
    protected override IEnumerator AffectTarget()
    {
        if (target != null && target.isTargettable)
        {
            target.SetDamage(ownerUnit, attackDamage, attackType, elementRate);

            // A null result means the stun was not applied, so there is no reason to wait out the
            // duration.
            if( target.AddCondition(UnitCondition.Stunned, durationTime, this) == null )
            {
                Destroy(gameObject);
                yield break;
            }

            yield return new WaitForSeconds(durationTime);
        }

        Destroy(gameObject);
    }
}
