/*
 * Buff shared by several units. The targetUnit setter appends each new unit once, and the getter
 * returns the first. The inherited OnActive and OnDeactive therefore act on targetUnits[0] only,
 * while Remove detaches the buff and its tint from every listed unit.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMultiUseBuff : UIBuff
{
    public List<UIUnit> targetUnits = new List<UIUnit>();

    public override UIUnit targetUnit
    {
        get
        {
            if (targetUnits.Count > 0)
            {
                return targetUnits[0];
            }
            else
            {
                return null;
            }
        }
        set
        {
            if(!targetUnits.Contains(value))
            {
                targetUnits.Add(value);
            }
        }
    }

    public override void Remove()
    {
        if (isActive)
        {
            OnDeactive();
            isActive = false;
        }
        
        if (linkedEffect != null)
        {
            linkedEffect.StopAllCoroutines();
            Destroy(linkedEffect.gameObject);
        }

        for(int i = 0; i < targetUnits.Count; i++)
        {
            targetUnits[i]._RemoveCondition(this);

            if (condColor != Color.white)
            {
                targetUnits[i].RemoveColorEffect(condColor);
            }
        }

        // The GameObject is destroyed last, after all listed units have been detached.
        if(gameObject != null)
            Destroy(gameObject);
    }
}
