using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Spawns two waves of child location effects at offsets around targetLocation, effectDelay apart.
/// Each child's attack area is shrunk by divideArea. The parent's targetUnits are then handed out:
/// a unit inside a child's rect goes to that child and is removed from the parent list, so a unit
/// is given to at most one child across both waves. With no attack effect named, nothing spawns and
/// the object only waits out durationTime.
/// </summary>
public class UIMultipleEffect : UILocationEffect
{
    public Vector2[] firstEffectLocations;
    public Vector2[] secondEffectLocations;
    public float effectDelay;
    public Vector2 divideArea;

    protected override IEnumerator AffectLocation()
    {
        if( string.IsNullOrEmpty(attackEffectName) == false )
        {
            for (int a = 0; a < firstEffectLocations.Length; ++a)
            {
                UILocationEffect effect = EffectManager.instance.CreateLocationEffect(this, targetLocation + new Location(firstEffectLocations[a])).GetComponent<UILocationEffect>();
                if (effect != null)
                {
                    // Ceil keeps a partial tile. For example, a size of 5 divided by 2 gives 2.5,
                    // which rounds up to 3.
                    effect.attackAreaSize.x = Mathf.Ceil(effect.attackAreaSize.x / divideArea.x);
                    effect.attackAreaSize.y = Mathf.Ceil(effect.attackAreaSize.y / divideArea.y);

                    // Assigned before the child's Start runs, so the child uses this list instead
                    // of querying its own area.
                    effect.targetUnits = new List<UIUnit>();

                    Rect effectRect = Location.GetRectByArea(effect.targetLocation, effect.attackAreaType, effect.attackAreaSize);

                    for(int b=0; b<targetUnits.Count; ++b)
                    {
                        if (targetUnits[b].ExistsLocationRect(effectRect))
                        {
                            effect.targetUnits.Add(targetUnits[b]);
                            // Removing the unit here stops later children, including those in the
                            // second wave, from also taking it; --b then keeps the index on the
                            // shifted entry.
                            targetUnits.RemoveAt(b);
                            --b;
                        }
                    }
                }
            }
        }

        // Waits before the second wave is spawned.
        yield return new WaitForSeconds(effectDelay);

        if (string.IsNullOrEmpty(attackEffectName) == false)
        {
            for (int a = 0; a < secondEffectLocations.Length; ++a)
            {
                UILocationEffect effect = EffectManager.instance.CreateLocationEffect(this, targetLocation + new Location(secondEffectLocations[a])).GetComponent<UILocationEffect>();
                if (effect != null)
                {
                    effect.attackAreaSize.x = Mathf.Ceil(effect.attackAreaSize.x / divideArea.x);
                    effect.attackAreaSize.y = Mathf.Ceil(effect.attackAreaSize.y / divideArea.y);

                    effect.targetUnits = new List<UIUnit>();

                    Rect effectRect = Location.GetRectByArea(effect.targetLocation, effect.attackAreaType, effect.attackAreaSize);

                    for (int b = 0; b < targetUnits.Count; ++b)
                    {
                        if (targetUnits[b].ExistsLocationRect(effectRect))
                        {
                            effect.targetUnits.Add(targetUnits[b]);
                            targetUnits.RemoveAt(b);
                            --b;
                        }
                    }
                }
            }
        }

        // The remaining wait keeps total life at durationTime, measured from the first wave.
        yield return new WaitForSeconds(durationTime - effectDelay);
        Destroy(gameObject);
    }
}
