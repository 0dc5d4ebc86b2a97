/*
 * Unit whose death clears its conditions, waits 0.2 seconds and plays the Cast animation. It then
 * spawns a ground effect at its location, and if that effect has a UILocationEffect it receives
 * the unit's damage, type, element rate, direction and target teams. The object is removed after
 * deathEffectDuration seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIDeathEffectUnit : UIUnit
{
    public string deathEffectName;
    public float deathEffectDuration = 2f;
    
    protected override IEnumerator Die()
    {
        RemoveAllConditions();
        
        yield return new WaitForSeconds(0.2f);

        ChangeAnimation(UnitState.Cast);
        
        if(!string.IsNullOrEmpty(deathEffectName))
        {
            GameObject effectObj = EffectManager.instance.CreateGroundEffect(deathEffectName, currLocation);

            if (effectObj != null)
            {
                // Passing false keeps the effect's local transform when it is parented to the
                // dying unit.
                effectObj.transform.SetParent(thisTransform, false);

                UILocationEffect locEffect = effectObj.GetComponent<UILocationEffect>();

                if (locEffect != null)
                {
                    locEffect.targetTeams = GetTargetTeams(targetTeam);
                    locEffect.attackDamage = attackDamage;
                    locEffect.attackType = unitInfo.type;
                    locEffect.elementRate = elementRate;
                    locEffect.direction = direction;
                    locEffect.ownerUnit = this;
                }
            }
        }
        
        yield return new WaitForSeconds(deathEffectDuration);

        RemoveObject();
    }
}
