/*
 * Damages the target and stuns it for durationTime.
 */
using System.Collections;

public class UIStunEffect : UITargetEffect
{
    protected override IEnumerator AffectTarget()
    {
        if (target != null && target.isTargettable)
        {
            target.SetDamage(ownerUnit, attackDamage, attackType, elementRate);
            // A null condition means the stun was not applied, so the object is removed at once.
            if (target.AddCondition(UnitCondition.Stunned, durationTime, this) == null)
            {
                Destroy(gameObject);
                yield break;
            }

            // The object lives as long as the stun lasts.
            yield return new UnityEngine.WaitForSeconds(durationTime);
        }
        Destroy(gameObject);
    }
}
