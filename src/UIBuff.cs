/*
 * Buff condition that applies its effect in OnActive and undoes it in OnDeactive. Most types push
 * a multiplier of 1 + value into one of the target's rate lists and later remove an equal value.
 * Because of this, value must be the same at both calls; UICondition.SetValue keeps that by
 * deactivating before changing it. Other types heal, add regeneration, turn value into a shield
 * amount, or clear debuffs.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIBuff : UICondition
{
    public override bool IsBuff()
    {
        return true;
    }

    public override bool IsDebuff()
    {
        return false;
    }

    /// <summary>
    /// Always true, so UICondition.Use returns GetValue for plain buffs.
    /// </summary>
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
                case UnitCondition.AttackFast:
                    // A value of 0.3 adds 1.3. List.Remove later removes one matching entry, so
                    // two equal stacked buffs each take out one copy.
                    targetUnit.addAttackRates.Add(1f + value);
                    break;
                case UnitCondition.DamageUp:
                    targetUnit.addDamageRates.Add(1f + value);
                    break;
                case UnitCondition.ElementUp:
                    targetUnit.addElementRates.Add(1f + value);
                    break;
                case UnitCondition.ImmuneDebuff:
                case UnitCondition.Invincibility:
                    if (!string.IsNullOrEmpty(useEffectName))
                    {
                        EffectManager.instance.CreateTargetEffect(useEffectName, targetUnit, targetUnit);
                    }

                    // Existing debuffs are cleared once at activation; OnDeactive has nothing to
                    // undo for these types.
                    targetUnit.RemoveAllDebuffs();
                    break;
                case UnitCondition.MoveFast:
                    targetUnit.addMoveRates.Add(1f + value);
                    break;
                case UnitCondition.HealthUp:
                    // The life ratio is taken before the health rate changes and reapplied after,
                    // so a maxLife change keeps the fraction. For example, 50 of 100 life becomes
                    // ceil(0.5 * 120) = 60 if maxLife rises to 120.
                    float lifeRate = (float)targetUnit.currLife / (float)targetUnit.maxLife;
                    targetUnit.addHealthRates.Add(1f + value);
                    targetUnit.currLife = Mathf.CeilToInt(lifeRate * targetUnit.maxLife);
                    break;
                case UnitCondition.Shield:
                    if (!string.IsNullOrEmpty(useEffectName))
                    {
                        EffectManager.instance.CreateTargetEffect(useEffectName, targetUnit, targetUnit);
                    }

                    // Converts value from a fraction into an absolute amount, for example 0.1 with
                    // maxLife 2000 gives 200. Deactivation leaves it alone because nothing was
                    // added to the unit.
                    value *= targetUnit.maxLife;
                    break;
                case UnitCondition.Recovery:
                    // Regeneration is additive, and OnDeactive subtracts the same value.
                    targetUnit.recoveryPerSec += value;
                    break;
                case UnitCondition.InstantHeal:
                    // Heals ceil(value * maxLife), for example 0.25 of 1000 gives 250. Setting
                    // duration before MaintainCondition reads it makes the condition remove itself
                    // after about 0.01 seconds.
                    targetUnit.SetHeal(Mathf.CeilToInt(value * targetUnit.maxLife), true);
                    duration = 0.01f;
                    break;
                case UnitCondition.Vampire:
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
                case UnitCondition.AttackFast:
                    targetUnit.addAttackRates.Remove(1f + value);
                    break;
                case UnitCondition.DamageUp:
                    targetUnit.addDamageRates.Remove(1f + value);
                    break;
                case UnitCondition.ElementUp:
                    targetUnit.addElementRates.Remove( 1f + value);
                    break;
                case UnitCondition.ImmuneDebuff:
                case UnitCondition.Invincibility:
                    break;
                case UnitCondition.MoveFast:
                    targetUnit.addMoveRates.Remove(1f + value);
                    break;
                case UnitCondition.HealthUp:
                    float orgRate = (float)targetUnit.currLife / (float)targetUnit.maxLife;
                    targetUnit.addHealthRates.Remove(1f + value);
                    targetUnit.currLife = Mathf.CeilToInt(orgRate * targetUnit.maxLife);
                    break;
                case UnitCondition.Shield:
                    break;
                case UnitCondition.Recovery:
                    targetUnit.recoveryPerSec -= value;
                    break;
                case UnitCondition.InstantHeal:
                    break;
                case UnitCondition.Vampire:
                    break;
            }
        }
    }
}
