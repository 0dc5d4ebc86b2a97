using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Straight projectile that can pierce. Each unit it passes is affected at most once, and reaching
/// the real target applies AffectTarget and ends the flight. With affectOnce set, the first passed
/// unit ends it instead.
/// </summary>
public class UILinearProjectile : UIProjectile
{
    public bool affectOnce = false;

    private List<UIUnit> affectedUnits = new List<UIUnit>();

    protected override void AffectPassedUnit(UIUnit passedUnit)
    {
        // One pass both drops null, dead or destroyed entries and returns early if passedUnit was
        // already hit.
        for (int a = 0; a < affectedUnits.Count; ++a)
        {
            if (affectedUnits[a] == null || affectedUnits[a].state == UnitState.Dead || affectedUnits[a].state == UnitState.Destroy)
            {
                affectedUnits.RemoveAt(a);
                // Steps the index back because RemoveAt shifted the next entry into slot a.
                --a;
            }
            else if (affectedUnits[a] == passedUnit)
            {
                return;
            }
        }

        if (target != null && passedUnit == target)
        {
            AffectTarget();
            // Destroy takes effect at the end of the frame, so coroutines are stopped first to
            // keep movement from driving this object again.
            StopAllCoroutines();
            Destroy(gameObject);
        }
        else
        {
            // The unit is recorded before it is affected, so a later pass over the same unit
            // returns early.
            affectedUnits.Add(passedUnit);

            if (string.IsNullOrEmpty(attackEffectName) == false)
            {
                EffectManager.instance.CreateTargetEffect(this, passedUnit);
            }
            else
            {
                if (string.IsNullOrEmpty(attackSoundName) == false)
                {
                    SoundManager.instance.Play(gameObject, attackSoundName);
                }
                passedUnit.SetDamage(ownerUnit, attackDamage, attackType, elementRate);
            }

            if (affectOnce)
            {
                StopAllCoroutines();
                Destroy(gameObject);
            }
        }
    }

    protected override void AffectTarget()
    {
        // Skips a target already hit while being passed, so it is not damaged twice.
        if (target != null && !affectedUnits.Contains(target))
        {
            if (string.IsNullOrEmpty(attackEffectName) == false)
            {
                EffectManager.instance.CreateTargetEffect(this, target);
            }
            else
            {
                if (string.IsNullOrEmpty(attackSoundName) == false)
                {
                    SoundManager.instance.Play(gameObject, attackSoundName);
                }
                target.SetDamage(ownerUnit, attackDamage, attackType, elementRate);
            }
        }
    }
}
