/*
 * A projectile that does not fly. It appears at the target's cell plus the attacker's projectile
 * offset, applies its hit after delayTime and is removed at durationTime.
 */
using UnityEngine;
using System.Collections;

public class UITargetProjectile : UIProjectile
{
    public float delayTime;
    public float durationTime;

    /// <summary>
    /// The attacker's projectile offset, stored so it can be mirrored when the object is placed.
    /// </summary>
    Vector3 effOffset;

    public override void SetAttackingUnit(UIUnit atkUnit)
    {
        base.SetAttackingUnit(atkUnit);

        effOffset = atkUnit.projectilePosOffset;
    }

    protected override IEnumerator MoveTo(Location targetLoc)
    {
		// The x offset is mirrored when facing left, so the object sits on the same side relative
		// to the attacker.
		if (direction.x >= 0)
			transform.localPosition = Location.ConvertToPosition(targetLocation) + effOffset;
		else
			transform.localPosition = Location.ConvertToPosition(targetLocation) + new Vector3(-effOffset.x, effOffset.y, effOffset.z);

        // The hit waits delayTime, and the second wait is shortened by the same amount so the
        // total lifetime is durationTime.
        yield return new WaitForSeconds(delayTime);

        AffectTarget();

        yield return new WaitForSeconds(durationTime - delayTime);

        Destroy(gameObject);
    }

    /// <summary>
    /// Nothing happens to units along the way because there is no path.
    /// </summary>
    protected override void AffectPassedUnit(UIUnit passedUnit)
	{
	}

    protected override void AffectTarget()
    {
        if (target != null)
        {

            if (!string.IsNullOrEmpty(attackSoundName))
                SoundManager.instance.Play(gameObject, attackSoundName);

            // OneTarget hits only the target. Other area types collect the units around the
            // target's current cell, and None applies no effect or damage, only the sound.
            if (attackAreaType == AreaType.OneTarget)
            {
                if (!string.IsNullOrEmpty(attackEffectName))
                    EffectManager.instance.CreateTargetEffect(this, target);

                if (doDamage)
                    target.SetDamage(ownerUnit, attackDamage, attackType, elementRate);
            }

            else if (attackAreaType != AreaType.None)
            {
                // The area is centred on where the target is now, not on the placed object.
                var units = UnitManager.instance.GetUnitListByArea(targetTeams, target.currLocation, attackAreaType, attackAreaSize);

                if (!string.IsNullOrEmpty(attackEffectName))
                    for (int i = 0; i < units.Count; i++)
                        EffectManager.instance.CreateTargetEffect(this, units[i]);

                if (doDamage)
                    for (int i = 0; i < units.Count; i++)
                        units[i].SetDamage(ownerUnit, attackDamage, attackType, elementRate);
            }
        }
    }
}
