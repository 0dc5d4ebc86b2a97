/*
 * Debuff counterpart of UIBuff: rate types push a multiplier of 1 - value and later remove the
 * same value. For example, a 0.3 slow adds 0.7. The other types change unit state: Stunned and
 * Idle, attackability, or a target refresh.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIDebuff : UICondition
{
    public override bool IsBuff()
    {
        return false;
    }

    public override bool IsDebuff()
    {
        return true;
    }

    protected override bool OnUse(float use)
    {
        return true;
    }

    protected override void OnActive()
    {
        if (targetUnit != null)
        {
            switch (condType)
            {
                case UnitCondition.AttackSlow:
                    targetUnit.addAttackRates.Add(1f - value);
                    break;
                case UnitCondition.DamageDown:
                    targetUnit.addDamageRates.Add(1f - value);
                    break;
                case UnitCondition.ElementDown:
                    targetUnit.addElementRates.Add(1f - value);
                    break;
                case UnitCondition.MoveSlow:
                    targetUnit.addMoveRates.Add(1f - value);
                    break;
                case UnitCondition.Rooted:
                    // Rooted adds a 0 multiplier, and OnDeactive removes exactly one 0 entry.
                    targetUnit.addMoveRates.Add(0f);
                    break;
                case UnitCondition.Stunned:
                    // Ending a stun sets Idle directly, without checking for other Stunned
                    // conditions.
                    targetUnit.ChangeState(UnitState.Stunned);
                    break;
                case UnitCondition.HealthDown:
                    // The life ratio is kept across the health rate change, as in UIBuff's
                    // HealthUp.
                    float lifeRate = (float)targetUnit.currLife / (float)targetUnit.maxLife;
                    targetUnit.addHealthRates.Add(1f - value);
                    targetUnit.currLife = Mathf.CeilToInt(lifeRate * targetUnit.maxLife);
                    break;
                case UnitCondition.Blind:
                    // Blind makes the unit unable to attack until the last Blind condition ends.
                    targetUnit.isAttackable = false;
                    break;
                case UnitCondition.Confusion:
                    targetUnit.RefreshTarget(false);
                    break;
            }
        }
    }

    protected override void OnDeactive()
    {
        if (targetUnit != null)
        {
            switch (condType)
            {
                case UnitCondition.AttackSlow:
                    targetUnit.addAttackRates.Remove(1f - value);
                    break;
                case UnitCondition.DamageDown:
                    targetUnit.addDamageRates.Remove(1f - value);
                    break;
                case UnitCondition.ElementDown:
                    targetUnit.addElementRates.Remove(1f - value);
                    break;
                case UnitCondition.MoveSlow:
                    targetUnit.addMoveRates.Remove(1f - value);
                    break;
                case UnitCondition.Rooted:
                    targetUnit.addMoveRates.Remove(0f);
                    break;
                case UnitCondition.Stunned:
                    targetUnit.ChangeState(UnitState.Idle);
                    break;
                case UnitCondition.HealthDown:
                    float orgRate = (float)targetUnit.currLife / (float)targetUnit.maxLife;
                    targetUnit.addHealthRates.Remove(1f - value);
                    targetUnit.currLife = Mathf.CeilToInt(orgRate * targetUnit.maxLife);
                    break;
                case UnitCondition.Blind:
                    // Remove calls OnDeactive before detaching, so this condition is still
                    // counted. A count of 1 means no other Blind remains, and only then is
                    // attacking allowed again.
                    if (targetUnit.GetConditions(UnitCondition.Blind).Count == 1)
                    {
                        targetUnit.isAttackable = true;
                    }
                    break;
                case UnitCondition.Confusion:
                    targetUnit.RefreshTarget(true);
                    break;
            }
        }
    }
}
