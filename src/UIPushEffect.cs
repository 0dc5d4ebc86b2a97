/*
 * Damages the target, then pushes it by moveLocation mirrored to the attack direction over
 * durationTime, and stays alive for the length of the push.
 */
using UnityEngine;
using System.Collections;

public class UIPushEffect : UITargetEffect
{
    public Vector2 moveLocation;

    protected override IEnumerator AffectTarget()
    {
        if (target != null && target.isTargettable)
        {
            target.SetDamage(ownerUnit, attackDamage, attackType, elementRate);
            // Bosses are not pushed, and neither is any unit that the damage left untargettable.
            if (target is UIBossUnit || !target.isTargettable)
            {
                Destroy(gameObject);
                yield break;
            }

            target.ForceMovement(Location.ApplyDirection(moveLocation, direction), durationTime);

            // The object is kept until the push is over.
            yield return new WaitForSeconds(durationTime);
        }
        Destroy(gameObject);
    }
}
