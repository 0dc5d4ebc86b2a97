using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Sweeps the effect from targetLocation by the moveLocation offset at velocity. Each frame it
/// queries the attack area at the current grid cell and affects each unit it finds, but only once
/// per sweep. It destroys itself on reaching the end point.
/// </summary>
public class UIMovingEffect : UILocationEffect
{
    public Vector2 moveLocation;
    public float velocity;

    float usedTime = 0f;

    private List<UIUnit> affectedUnits = new List<UIUnit>();

    protected override IEnumerator AffectLocation()
    {
        usedTime = 0f;

        // Mirrors the offset for a leftward facing. For example, targetLocation (4, 2) with
        // moveLocation (3, 0) ends at (1, 2).
        if (direction.x < 0)
        {
            moveLocation.x *= -1;
        }

        // Clears the record so every unit can be hit once in this sweep.
        affectedUnits.Clear();

        Location targetLoc = targetLocation + new Location(moveLocation);
        Vector3 targetPos = Location.ConvertToPosition(targetLoc);
        Location currLoc = targetLocation;
        Vector3 currPos = Location.ConvertToPosition(targetLocation);
        Vector3 moveDirection = (targetPos - currPos).normalized;

        // Same crossing test as the projectiles. A zero x move skips the loop and destroys the
        // effect at once.
        while ((currLoc.x - targetLoc.x) * moveDirection.x < 0)
        {
            transform.localPosition += moveDirection * velocity * Time.deltaTime;
            currPos += moveDirection * velocity * Time.deltaTime;
            currLoc = Location.ConvertToLocation(currPos);

            targetUnits = UnitManager.instance.GetUnitListByArea(targetTeams, currLoc, attackAreaType, attackAreaSize);

            for (int a = 0; a < targetUnits.Count; ++a)
            {
                AffectUnit(targetUnits[a]);
            }

            yield return null;
        }

        Destroy(gameObject);
    }

    private void AffectUnit(UIUnit target)
    {
        // Units already handled in this sweep are ignored even if they stay inside the area.
        if (affectedUnits.Contains(target))
        {
            return;
        }

        if (string.IsNullOrEmpty(attackEffectName) == false)
        {
            EffectManager.instance.CreateTargetEffect(this, target);
        }
        else if( doDamage )
        {
            if (string.IsNullOrEmpty(attackSoundName) == false)
            {
                SoundManager.instance.Play(gameObject, attackSoundName);
            }

            target.SetDamage(ownerUnit, attackDamage, attackType, elementRate);
        }

        // The unit is recorded even when neither an effect nor damage applied, so it is not
        // checked again.
        affectedUnits.Add(target);
    }
}
