/*
 * Damages the target and roots it for durationTime.
 */
using UnityEngine;
using System.Collections;

public class UIRootEffect : UITargetEffect
{
    protected override IEnumerator AffectTarget()
    {
        if (target != null && target.isTargettable)
        {
            target.SetDamage(ownerUnit, attackDamage, attackType, elementRate);
            // A null condition means the root was not applied, so the object is removed at once.
            if (target.AddCondition(UnitCondition.Rooted, durationTime, this) == null)
            {
                Destroy(gameObject);
                yield break;
            }

            // The object lives as long as the root lasts.
            yield return new WaitForSeconds(durationTime);
        }
        Destroy(gameObject);
    }
}
