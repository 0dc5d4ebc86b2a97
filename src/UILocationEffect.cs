using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base area effect. Start collects units in the attack area at targetLocation, unless targetUnits
/// was already set by the creator, and then runs AffectLocation. The default AffectLocation spawns
/// a target effect per unit, or, if doDamage is set, plays the sound and damages them. It then
/// waits durationTime and destroys the object. Subclasses replace AffectLocation.
/// </summary>
public class UILocationEffect : UIAttackObject
{
    public float durationTime = 0;

    protected virtual void Start()
    {
        // A preset list, such as the one UIMultipleEffect assigns, is kept rather than queried
        // again.
        if (targetUnits == null)
        {
            targetUnits = UnitManager.instance.GetUnitListByArea(targetTeams, targetLocation, attackAreaType, attackAreaSize);
        }

        StartCoroutine(AffectLocation());
    }

    protected virtual IEnumerator AffectLocation()
    {
        // When an effect is named, damage is left to the spawned effects and doDamage is not
        // checked.
        if( string.IsNullOrEmpty(attackEffectName) == false)
        {
            for (int a = 0; a < targetUnits.Count; ++a)
            {
                EffectManager.instance.CreateTargetEffect(this, targetUnits[a]);
            }
        }
        else if (doDamage)
        {
            if (string.IsNullOrEmpty(attackSoundName) == false)
            {
                SoundManager.instance.Play(gameObject, attackSoundName);
            }

            for(int a=0; a<targetUnits.Count; ++a)
            {
                targetUnits[a].SetDamage(ownerUnit, attackDamage, attackType, elementRate);
            }
        }

        yield return new WaitForSeconds(durationTime);
        Destroy(gameObject);
    }
}
