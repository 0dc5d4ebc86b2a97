using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// After activeDelay, and then every attackInterval, affects every unit of the target teams rather
/// than only units in an area, skipping bosses when ignoreBoss is set. Each tick spawns target
/// effects, or plays the sound and deals damage if doDamage is set. Ticking continues while the
/// counted time is under durationTime, then the object destroys itself.
/// </summary>
public class UIPoisonAreaEffect : UILocationEffect
{
    public float attackInterval = 5f;
    public float activeDelay = 1f;
    public bool ignoreBoss = false;

    protected override IEnumerator AffectLocation()
    {
        yield return new WaitForSeconds(activeDelay);

        float dt = 0;
        while (dt < durationTime)
        {
            // The list is fetched again each tick, so units that appeared later are included and
            // removed ones are dropped.
            targetUnits = UnitManager.instance.GetUnitList(targetTeams);

            if (string.IsNullOrEmpty(attackEffectName) == false)
            {
                for (int a = 0; a < targetUnits.Count; ++a)
                {
                    if (ignoreBoss == true && targetUnits[a] is UIBossUnit)
                        continue;

                    EffectManager.instance.CreateTargetEffect(this, targetUnits[a]);
                }
            }
            else if (doDamage)
            {
                if (string.IsNullOrEmpty(attackSoundName) == false)
                {
                    SoundManager.instance.Play(gameObject, attackSoundName);
                }

                for (int a = 0; a < targetUnits.Count; ++a)
                {
                    if (ignoreBoss == true && targetUnits[a] is UIBossUnit)
                        continue;

                    targetUnits[a].SetDamage(ownerUnit, attackDamage, attackType, elementRate);
                }
            }

            yield return new WaitForSeconds(attackInterval);
            // dt counts whole intervals, not real time. With durationTime 10 and attackInterval 5,
            // ticks fall at dt 0 and 5, which gives two ticks.
            dt += attackInterval;
        }

        Destroy(gameObject);
    }
}
