/*
 * Creates a swamp area that shows a line effect on each of three rows at its cell. For
 * durationTime it checks every frame for units in the area and gives each one a target effect
 * once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UISwampEffect : UILocationEffect
{
    public Vector2 locOffset;
    public bool ignoreBossUnit;
    /// <summary>
    /// This name is used in place of attackEffectName only for the three row effects.
    /// </summary>
    public string swampLineEffectName;

    /// <summary>
    /// Units that already received the target effect, so that no unit gets a second one while it
    /// stays in the swamp.
    /// </summary>
    List<UIUnit> affectedUnits = new List<UIUnit>();

    protected override IEnumerator AffectLocation()
    {
        targetLocation += Location.ApplyDirection(new Location(locOffset), direction);
        // The battle map holds this swamp as sinkHallObject until the loop ends.
        UIBattleMap.instance.sinkHallObject = this;
        Location floorLoc = targetLocation;
        // Rows 0 to 2 each get a line effect at the swamp's x.
        for (int i = 0; i < 3; i++)
        {
            floorLoc.y = i;
            var temp = attackEffectName;
            // attackEffectName is replaced for each row call and restored right after, so the
            // target effects below keep the original name.
            attackEffectName = swampLineEffectName;
            EffectManager.instance.CreateLocationEffect(this, floorLoc, null);
            attackEffectName = temp;
        }

        float dt = 0;
        while (dt < durationTime)
        {
            targetUnits = UnitManager.instance.GetUnitListByArea(targetTeams, targetLocation, attackAreaType, attackAreaSize);
            for (int i = 0; i < affectedUnits.Count; i++)
            {
                // Entries that are gone, dead or destroyed are pruned. The i-- keeps the index on
                // the element that moved into the removed slot.
                if (affectedUnits[i] == null || affectedUnits[i].state == UnitState.Dead || affectedUnits[i].state == UnitState.Destroy)
                {
                    affectedUnits.RemoveAt(i);
                    i--;
                }
            }
            for (int j = 0; j < targetUnits.Count; j++)
            {
                // Floating units and, when configured, bosses are skipped each frame and never
                // receive an effect.
                if (ignoreFloatingUnit && targetUnits[j].isFloating)
                    continue;

                if (ignoreBossUnit && targetUnits[j] is UIBossUnit)
                    continue;

                if (!affectedUnits.Contains(targetUnits[j]))
                {
                    EffectManager.instance.CreateTargetEffect(this, targetUnits[j]);
                    affectedUnits.Add(targetUnits[j]);
                }
            }
            yield return null;
            dt += Time.deltaTime;
        }
        // The map reference is cleared before the swamp removes itself.
        UIBattleMap.instance.sinkHallObject = null;
        Destroy(gameObject);
    }
}
