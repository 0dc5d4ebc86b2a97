using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// After hatchDelay, swaps the animations and spawns unit hatchUnitNo at targetLocation on the
/// owner's team and at the owner's level. It then waits out the rest of durationTime and destroys
/// itself.
/// </summary>
public class UIHatchEffect : UILocationEffect
{
    public string hatchUnitNo = string.Empty;
    public float hatchDelay = 0;

    protected override IEnumerator AffectLocation()
    {
        UI2DSpriteAnimation[] anims = GetComponents<UI2DSpriteAnimation>();
        
        yield return new WaitForSeconds(hatchDelay);

        for (int a = 0; a < anims.Length; ++a)
            anims[a].enabled = !anims[a].enabled;

        // No unit spawns without an owner, since both team and level come from it.
        if (ownerUnit != null)
        {
            UIUnit hatchUnit = UnitManager.instance.CreateUnit(hatchUnitNo, targetLocation, ownerUnit.team, false, true);
            hatchUnit.level = ownerUnit.level;
        }

        // The remaining wait keeps total life at durationTime, for example 2 s total with a 0.5 s
        // delay leaves 1.5 s.
        yield return new WaitForSeconds(durationTime - hatchDelay);
        Destroy(gameObject);
    }
}
