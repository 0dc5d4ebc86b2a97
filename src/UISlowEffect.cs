/*
 * Damages the target, then slows both its movement and its attacks for durationTime.
 */
using UnityEngine;
using System.Collections;

public class UISlowEffect : UITargetEffect
{
    public float moveSlowRate = 0.5f, atkSlowRate = 0.5f;

    protected override IEnumerator AffectTarget()
    {
        if (target != null && target.isTargettable)
        {
            target.SetDamage(ownerUnit, attackDamage, attackType, elementRate);
            // Bosses and units made untargettable by the damage get no slow.
            if (target is UIBossUnit || !target.isTargettable)
            {
                Destroy(gameObject);
                yield break;
            }

            // AddCondition returns null when the condition is not applied.
            UICondition moveSlow = target.AddCondition(UnitCondition.MoveSlow, durationTime, this);
            if (moveSlow == null)
            {
                Destroy(gameObject);
                yield break;
            }
            moveSlow.SetValue(moveSlowRate);

            UICondition atkSlow = target.AddCondition(UnitCondition.AttackSlow, durationTime, this);
            if (atkSlow == null)
            {
                // If the attack slow fails, the movement slow is removed again, so the target
                // never ends up with only half of the effect.
                moveSlow.Remove();

                Destroy(gameObject);
                yield break;
            }
            atkSlow.SetValue(atkSlowRate);


            // The object lives as long as the slows do.
            yield return new WaitForSeconds(durationTime);
        }
        Destroy(gameObject);
    }
}
