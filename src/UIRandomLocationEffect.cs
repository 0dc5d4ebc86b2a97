/*
 * Moves the effect to a random cell near its target and then either spawns the configured effect
 * there or damages the units it targets directly.
 */
using UnityEngine;
using System.Collections;

public class UIRandomLocationEffect : UILocationEffect
{
    public Rect locRange;

    protected override void Start()
    {
        // The float offsets are cast to int, which truncates toward zero, so a roll of -1.7
        // becomes -1. The shift happens before base.Start, so the base setup sees the moved
        // location.
        targetLocation += new Location((int)Random.Range(locRange.xMin, locRange.xMax), (int)Random.Range(locRange.yMin, locRange.yMax));
        // The shifted cell is passed through MoveLocationInMap before use.
        targetLocation = UIBattleMap.instance.MoveLocationInMap(targetLocation);
        base.Start();
    }

    protected override IEnumerator AffectLocation()
    {
        // When an effect name is set, that effect is spawned and nothing is damaged here. Direct
        // damage runs only when there is no effect name and doDamage is set.
        if (!string.IsNullOrEmpty(attackEffectName))
            EffectManager.instance.CreateLocationEffect(this, targetLocation, null);

        else if (doDamage)
        {
            if (!string.IsNullOrEmpty(attackSoundName))
                SoundManager.instance.Play(gameObject, attackSoundName);

            for (int i = 0; i < targetUnits.Count; i++)
                targetUnits[i].SetDamage(ownerUnit, attackDamage, attackType, elementRate);
        }
        // The object lives for durationTime before it is destroyed.
        yield return new WaitForSeconds(durationTime);
        Destroy(gameObject);
    }
}
